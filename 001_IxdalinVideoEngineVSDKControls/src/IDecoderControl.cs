/*
 * Defines the IDispatch contract for a decoder that shows cameras on numbered cameos: connecting
 * to the decoder, assigning cameras or sequences to a cameo, PTZ control, permissions and
 * settings. Commands use IDs from 100, callbacks from 200 and argument-less getters from 1. The
 * same IDs reappear in ICameoControl on different members, which works because dispatch IDs are
 * resolved per interface.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKControls.Common.Wpf;


namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// This is a COM server interface, which gives other applications access to
	/// the underlying members of the object.
	/// </summary>
	[Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b65"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IDecoderControl
	{
		// methods
		//--------
		[DispId(100)]
		void Connect(string sUrl);
		[DispId(101)]
		void Disconnect();
		/// <summary>
		/// A camera is addressed either by connection string and name or, in ConnectCameraUniqueNo,
		/// by a unique number; both take the target cameo index.
		/// </summary>
		[DispId(102)]
		void ConnectCamera(string sConnectionString, string sCamera, string sAdditionalParameters, int iCameo);
		[DispId(103)]
		void ConnectCameraUniqueNo(int iCameraUniqueNo, int iCameo);
		/// <summary>
		/// Several connection strings and cameras are packed into single string arguments, together
		/// with the target cameo and an interval.
		/// </summary>
		[DispId(104)]
		void StartSequence(string sConnectionStrings, string sCameras, string sAdditionalParameters, int iCameo, int iInterval);
		[DispId(105)]
		void EnablePTZ(int iCameo, int iModelNameId, int iComPortNr, int iAddress);
		[DispId(106)]
		void SendPTZ(int iPTZCommand, int iSpeed, int iPosition);
		[DispId(107)]
		void SetCameraUniqueNumbers(string sUniqueNumbers);
		[DispId(108)]
		void SetPermission(string sPermission, bool bGrant);
		[DispId(109)]
		void SetSetting(string sSetting, string sValue);
        [DispId(110)]
        void SetPassword(string sUser, string sPassword);
		[DispId(111)]
		string GetCameraKeyOnCameo(int iCameo);
		[DispId(112)]
		int Dome2DomeV2(int iDome);

		// event handlers
		//---------------
		[DispId(200)]
		void Connected(bool bOk, string sConnectResultString, string sUrl);
		[DispId(201)]
		void Drop(int iChannel);
		[DispId(202)]
		void ActivePTZChanged(int iActivePTZChannel, bool bPTZPriority, string sIP, int iCamera, int iZoomSpeed, int iFocusSpeed, int iIrisSpeed, int iPosition);

		[DispId(203)]
        void Error(string sMessage, string sType);

		// properties
		//-----------
		[DispId(1)]
		bool Initialized();

		[DispId(2)]
		object DeviceProxy();

		[DispId(3)]
		string Output();

		[DispId(4)]
		int FirstMonitor();

		[DispId(5)]
		bool DropCursor();

		[DispId(6)]
		int CameoCount();

		[DispId(7)]
		int ActivePTZChannel();

		[DispId(8)]
		bool HasPTZPriority();

		[DispId(9)]
		int LeaseTime();

		[DispId(10)]
		string User();

		[DispId(11)]
		string CameraConfigurationUrl();

		[DispId(12)]
		int DefaultPTZModel();
	}
}
