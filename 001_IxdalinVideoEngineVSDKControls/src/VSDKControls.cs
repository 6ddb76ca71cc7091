/*
 * Holds internal types shared across the controls: event handler delegates in the
 * sender-and-arguments pattern, and enumerations for PTZ commands, streaming protocol, settings,
 * permissions and playback mode. It also holds CameoState, which bundles what is known about one
 * cameo. The enum values are written out explicitly, so reordering members does not change the
 * integers they stand for.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Timers;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKControls.Common.Wpf;


namespace Ixdalin.VideoEngine.VSDKControls
{
    #region Delegates
    internal delegate void ReconnectEventHandler(object sender, ReconnectEventArgs e);
    internal delegate void SequencesRunningEventHandler(object sender, SequencesRunningEventArgs e);
    internal delegate void MediaRecordingStopppedEventHandler(object sender, MediaRecordingStopppedEventArgs e);
    internal delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
    internal delegate void LayoutSelectedEventHandler(object sender, LayoutSelectedEventArgs e);
	internal delegate void LicenseCheckedEventHandler(object sender, LicenseCheckedEventArgs e);
    internal delegate void ToggleEventHandler(object sender, ToggleEventArgs e);
    internal delegate void UniqueNumberEventHandler(object sender, UniqueNumberEventArgs e);

    #endregion

    #region Enumerations
    /// <summary>
    /// Values run from 0 to 19 with no gaps: directions 0 to 8, zoom, focus and iris 9 to 17, then
    /// GoToPosition 18 and SetPosition 19.
    /// </summary>
    internal enum PTZCommand { Stop = 0, Top = 1, TopRight = 2, Right = 3, BottomRight = 4, Bottom = 5, BottomLeft = 6, Left = 7, TopLeft = 8,
        ZoomIn = 9, ZoomOut = 10, ZoomStop = 11, FocusNear = 12, FocusFar = 13, FocusStop = 14, IrisOpen = 15, IrisClose = 16, IrisStop = 17,
        GoToPosition = 18, SetPosition = 19 };

    /// <summary>
    /// NotSet is -1, so the remaining members count on from it: UDP 0, TCP 1, Direct 2.
    /// </summary>
    internal enum StreamingProtocol { NotSet = -1, UDP, TCP, Direct }

    /// <summary>
    /// Only 0 and 2 are named, so casting 1 yields an unnamed value.
    /// </summary>
    internal enum ThumbnailsOrientation { Unknown = 0, BottomRight = 2 }

    internal enum Setting { leaseTimeOSDMessage = 1, switchStreamOnSwitchingSingleQuadView = 2 }

    internal enum Permission { permissionForUsingPTZ = 1 }

    /// <summary>
    /// NotTested (2) marks a check not yet made, distinct from False (0), which is also the default
    /// value of the type.
    /// </summary>
    internal enum TristateBoolean { False = 0, True = 1, NotTested = 2 }

    internal enum PlayingMode { NotSet = 0, Live = 1, Archive = 2 }

    public enum TimelineToolbarItem { None = 0, BackFast = 1, Back = 2, Stop = 3, Play = 4, PlayFast = 5, ZoomIn = 6, ZoomOut = 7, PreviousFrame = 8, NextFrame = 9, Replay = 10 }


    #endregion

    #region StateStructure

    //state for each cameo

    internal struct CameoState
    {
        /// <summary>
        /// CameoState is a struct, so it is copied on assignment; changing a copy taken from a list
        /// or dictionary leaves the stored value unchanged, while array elements can be set in
        /// place.
        /// </summary>
        private int _iEncoder;
        private bool _bMotionDetector;
        private bool _bAudio;
        private bool _bMicrophone;
        private bool _bIsPTZ;
        private bool _bKeyFrameMode;
        private StreamingProtocol _protocol;
        private int _iCamera;
        private string _sCamera;
        private TristateBoolean _tbUsingTimeline;
        private Time64 _time64archive;

        /// <summary>
        /// Sets all eleven fields. Prefer it over default(CameoState), which leaves Protocol at 0
        /// (UDP, not NotSet) and UsingTimeline at False rather than NotTested.
        /// </summary>
        internal CameoState(int iEncoder, bool bMotionDetector, bool bAudio, bool bMicrophone, bool bIsPTZ, bool bKeyFrameMode,
            StreamingProtocol protocol, int iCamera, string sCamera, TristateBoolean tbUsingTimeline, Time64 time64archive)
        {
            _iEncoder = iEncoder;
            _bMotionDetector = bMotionDetector;
            _bAudio = bAudio;
            _bMicrophone = bMicrophone;
            _bIsPTZ = bIsPTZ;
            _bKeyFrameMode = bKeyFrameMode;
            _protocol = protocol;
            _iCamera = iCamera;
            _sCamera = sCamera;
            _tbUsingTimeline = tbUsingTimeline;
            _time64archive = time64archive;
        }

        /// <summary>
        /// Each property passes straight through to its field with no checks.
        /// </summary>
        internal int Encoder { get { return _iEncoder; } set { _iEncoder = value; } }
        internal bool MotionDetector { get { return _bMotionDetector; } set { _bMotionDetector = value; } }
        internal bool Audio { get { return _bAudio; } set { _bAudio = value; } }
        internal bool Microphone { get { return _bMicrophone; } set { _bMicrophone = value; } }
        internal bool IsPTZ { get { return _bIsPTZ; } set { _bIsPTZ = value; } }
        internal bool KeyFrameMode { get { return _bKeyFrameMode; } set { _bKeyFrameMode = value; } }
        internal StreamingProtocol Protocol { get { return _protocol; } set { _protocol = value; } }
        internal int Camera { get { return _iCamera; } set { _iCamera = value; } }
        internal String CameraName { get { return _sCamera; } set { _sCamera = value; } }
        internal TristateBoolean UsingTimeline { get { return _tbUsingTimeline; } set { _tbUsingTimeline = value; } }
        internal Time64 Time64Archive { get { return _time64archive; } set { _time64archive = value; } }
    }

    #endregion
}
