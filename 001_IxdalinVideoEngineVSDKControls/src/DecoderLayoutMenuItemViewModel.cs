/*
 * Wraps one decoder display layout as a menu entry that keeps the layout ID, its label and whether
 * it can be picked, and offers a command that raises LayoutSelected with that ID. UpdateCurrent
 * must be called whenever the active layout changes, so that CurrentIcon shows the radio image
 * only on the entry whose ID matches.
 */
using System;
using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.Live;
using Ixdalin.VideoEngine.VSDKControls.Common;
using System.Windows;

namespace Ixdalin.VideoEngine.VSDKControls
{
    class DecoderLayoutMenuItemViewModel
    { 
        private int _iLayoutID;
        private bool _bSupported;
        private bool _bCurrent;

        public DecoderLayoutMenuItemViewModel(DisplayLayout layout)
        {
            _iLayoutID = layout.LayoutID;
            // Layouts with more than 30 cameos stay in the menu, but CanSelectLayout disables
            // their command.
            _bSupported = (layout.CameoCount <= 30);
            Description = layout.Description;
            _bCurrent = false;
            this.SelectLayoutCommand = new DelegateCommand(OnSelectLayout, CanSelectLayout);
        }

        public string Description { get; private set; }
        public string CurrentIcon 
        { 
            get
            {
                if (!_bCurrent)
                {
                    return null;
                }
                return "/Ixdalin.VideoEngine.VSDKControls;component/Resources/MenuItemRadio.png";
            }
        }
        public DelegateCommand SelectLayoutCommand { get; private set; }

        internal void UpdateCurrent(int iCurrentLayoutID)
        {
            // No change notification is raised here, so a bound CurrentIcon only changes when the
            // binding reads it again.
            _bCurrent = (_iLayoutID == iCurrentLayoutID);
        }

        private bool CanSelectLayout(object parameter)
        {
            return _bSupported;
        }

        private void OnSelectLayout(object parameter)
        {
            // With no subscriber, selecting the entry does nothing.
            if (LayoutSelected != null)
            {
                LayoutSelected(this, new LayoutSelectedEventArgs(_iLayoutID));
            }
        }

        internal event LayoutSelectedEventHandler LayoutSelected;
    }

    class LayoutSelectedEventArgs : EventArgs
    {
        public LayoutSelectedEventArgs()
        {
            LayoutID = -1;
        }

        public LayoutSelectedEventArgs(int iLayoutID)
        {
            LayoutID = iLayoutID;
        }

        public int LayoutID { get; set; }
    }
}
