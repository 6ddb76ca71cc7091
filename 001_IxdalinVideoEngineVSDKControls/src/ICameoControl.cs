/*
 * Defines the IDispatch contract that COM clients use to drive one video view: connecting to a
 * device, live and archive playback, audio, recording, snapshots and PTZ. Members are grouped by
 * dispatch ID: commands from 100, event-style callbacks from 200, and argument-less getters from 1
 * that stand in for properties. Late-bound callers invoke members by these IDs, so renumbering or
 * reusing one breaks existing clients even when the names stay the same.
 */
using System;
using System.Text;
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
	[Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b60"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ICameoControl
	{
		/// <summary>
		/// Connect, ConnectShared and ConnectAsync are the three ways to connect; ConnectShared
		/// takes an existing device proxy instead of a URL.
		/// </summary>
		[DispId(100)]
		void Connect(string sUrl, string sProgID);
		[DispId(101)]
		void ConnectShared(object deviceProxy);  // ISharedDeviceProxy
		[DispId(102)]
		void ConnectAsync(string sUrl, string sProgID);
		[DispId(103)]
		void Disconnect();
		[DispId(104)]
		void CreateArchive(string sCamera, string sCameraIpForVRM, int iYearsAgo);
		[DispId(105)]
		void ShowLive(string sCamera);
		/// <summary>
		/// Typed as object, so it crosses COM as a VARIANT and any dispatch object is accepted at
		/// compile time.
		/// </summary>
		[DispId(106)]
		void ShowArchiveTimeline(object playbackControler);  //BVSDK.PlaybackController
		[DispId(107)]
		void ShowArchiveBack(int iSecondsBack);
		[DispId(108)]
		void ShowArchiveDateTime(string sDateTime);
		[DispId(109)]
		void ShowArchiveRecord(int iRecord);
		[DispId(110)]
		void ShowArchiveAsync();
		[DispId(111)]
		string ConvertConnectionString(string sUrl);
		/// <summary>
		/// GetPreviousArchiveMark and GetNextArchiveMark take and return times as strings, so a
		/// client can step from mark to mark by feeding each result back in.
		/// </summary>
		[DispId(112)]
		string GetPreviousArchiveMark(string sDateTime);
		[DispId(113)]
		string GetNextArchiveMark(string sDateTime);
		[DispId(114)]
		string GetRecordStart(int iRecord);
        [DispId(115)]
		void AudioPlay();
		[DispId(116)]
		void AudioStop();
		[DispId(117)]
		void MicrophoneOn();
		[DispId(118)]
		void MicrophoneOff();
		[DispId(119)]
		void StartMediaRecording(string sFilePath, int iFileSizeLimitKB, string sStartTime, string sEndTime);
		[DispId(120)]
		void StopMediaRecording();
		[DispId(121)]
		void CreateSnapshop(string sFilePath);
		[DispId(122)]
		void EnablePTZ(int iModelNameId, int iComPortNr, int iAddress, int iLeaseTime, string sUser);
		[DispId(123)]
		void SendPTZ(int iPTZCommand, int iSpeed, int iPosition);
		[DispId(124)]
		void SetDigitalZoomParameters(int iX, int iY, int iWidth, int iHeight);
		[DispId(125)]
		void SetPrivacyZones(int iMatrixSize, string sCoordinates);
		[DispId(126)]
		void SendCGICommand(string sUrl);
        [DispId(127)]
        void SetSetting(string sSetting, string sValue);
        [DispId(128)]
        void SetPassword(string sUser, string sPassword);
        [DispId(129)]
        void Diagnostic();
        [DispId(130)]
        void WriteLogLine(string sText);


		/// <summary>
		/// IDs from 200 carry event-style notifications such as connection, archive and recording
		/// results, declared here as ordinary methods like the commands.
		/// </summary>
		[DispId(200)]
		void ComPreviewKeyDown(int iKey, int iMod);
		[DispId(201)]
		void ArchiveReady(bool bTimeout, bool bFailed, bool bTrackNotFound);
		[DispId(202)]
		void ArchiveComplete(bool bTimeout, bool bFailed);
		[DispId(203)]
		void Connected(bool bOk, string sConnectResultString, string sConnectionString);
		[DispId(204)]
		void Reconnected(string sOldConnectionString, string sOldUniqueID);
        [DispId(205)]
        void Error(string sMessage, string sType);
        [DispId(206)]
        void MediaRecordingStopped(bool bOk, int iReason, string sReasonString);
		[DispId(207)]
		void AspectRatioChanged(int iVideoResolutionAspectX, int iVideoResolutionAspectY);
		[DispId(208)]
		void MotionDetectorSupported(bool bSupported);

		/// <summary>
		/// IDs from 1 are read-only values declared as methods with no arguments, not as COM
		/// properties, so clients call them like functions.
		/// </summary>
		[DispId(1)]
		object DeviceProxy();

		[DispId(2)]
		int CameraNo();

		[DispId(3)]
		int TrackId();

		[DispId(4)]
		string TrackName();

		[DispId(5)]
		int Encoder();

		[DispId(6)]
		bool MotionDetector();

		[DispId(7)]
		int KeyFrameMode();

		[DispId(8)]
		string Protocol();

		[DispId(9)]
		int DigitalZoom();

		/// <summary>
		/// Streams, Records and Tracks return IStringComArray, which clients read through its Count
		/// and indexer.
		/// </summary>
		[DispId(10)]
		IStringComArray Streams();

		[DispId(11)]
		IStringComArray Records();

		[DispId(12)]
		IStringComArray Tracks();

		[DispId(13)]
		bool SupportsAudio();

		[DispId(14)]
		bool SupportsMicrophone();

		[DispId(15)]
		bool SupportsMotionDetector();

		[DispId(16)]
		bool IsTimelineSynchronized();

		[DispId(17)]
		string PlaybackTime();

		[DispId(18)]
		bool FirstFrame();

		[DispId(19)]
		bool EnableOverlay();

		[DispId(20)]
		bool EnableInWinPTZ();

		[DispId(21)]
		bool KeepAspectRatio();

        [DispId(22)]
        bool HasPTZPriority();

        [DispId(23)]
        string LicenseWarning();

        [DispId(24)]
        string CustomText();

        [DispId(25)]
        string LicenseCheckerUrl();

		[DispId(26)]
		string DistinctFeatureType();

		/// <summary>
		/// IsConnected holds the highest getter ID, so a new getter would take 28 to leave existing
		/// numbers unchanged.
		/// </summary>
		[DispId(27)]
		bool IsConnected();
	}
}
