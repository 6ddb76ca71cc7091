/*
 * Extends AxCameo so that every WM_KEYUP message reaching PreProcessMessage first raises
 * PreviewKeyUp, with the key code taken from WParam. Base preprocessing then runs as usual, and
 * its result is returned unchanged.
 */
using System.Windows.Forms;
using Ixdalin.VideoSDK.AxCameoLib;

namespace Ixdalin.VideoEngine.VSDKControls
{
    public class AxCameoEx : AxCameo
    {
        private const int WM_KEYUP = 0x0101;

        public event KeyEventHandler PreviewKeyUp;

        public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
        {
            if (msg.Msg == WM_KEYUP)
            {
                KeyEventArgs e = new KeyEventArgs((Keys)msg.WParam.ToInt32());
                OnPreviewKeyUp(e);
            }
            
            return base.PreProcessMessage(ref msg);
        }

        protected virtual void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (PreviewKeyUp != null)
                PreviewKeyUp(this, e);
        }
    }
}
