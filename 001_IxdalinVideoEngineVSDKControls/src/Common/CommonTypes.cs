/*
 * Declares callback signatures for connection results, drops onto a numbered cameo and errors,
 * plus button and border style choices.
 */
namespace Ixdalin.VideoEngine.VSDKControls.Common
{
	public delegate void ConnectedEventHandler(bool bOk, string sConnectResultString, string sConnectionString);
    public delegate void DropEventHandler(int iCameo);
	public delegate void ErrorEventHandler(string sMessage, string sType);

    public enum ButtonStyle { None, DarkGrayButton, BlackButton, BlueButton }
    public enum BorderType { None, OnLightBackground, OnDarkBackground }
}
