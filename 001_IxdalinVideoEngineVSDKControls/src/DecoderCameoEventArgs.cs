/*
 * Carries a cameo's index, its sequence state at the moment of the action and, for drops only, the
 * parsed drag data from the cameo view model to its listeners.
 */
using System;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.VSDKControls
{
	internal class DecoderCameoEventArgs : EventArgs
	{
		public DecoderCameoEventArgs(int iCameo, TristateBoolean bSequenceRunning, DecoderDragDropObject dragDropObject)
		{
			CameoNo = iCameo;
			SequenceRunning = bSequenceRunning;
			DragDropObject = dragDropObject;
		}

		#region Public properties

		public Int32 CameoNo { get; set; }

		public TristateBoolean SequenceRunning { get; set; }

		public DecoderDragDropObject DragDropObject { get; set; }

		#endregion

	}
}
