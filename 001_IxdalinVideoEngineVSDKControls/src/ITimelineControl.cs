/*
 * Defines the IDispatch contract for a timeline that holds a keyed set of devices and their
 * playback. Devices are added, replaced, connected and removed by an integer key, and playback is
 * steered by toolbar commands and replay ranges. Callbacks from 201 report time range changes,
 * seeks and toolbar commands, and getters from 1 expose the playback controller, device counts and
 * current times.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using System.Runtime.InteropServices;
using System.Security.Permissions;

using Ixdalin.VideoSDK;
using Ixdalin.VideoSDK.AudioLib;
using Ixdalin.VideoSDK.CameoLib;
using Ixdalin.VideoSDK.GCALib;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKControls.Common.Wpf;

namespace Ixdalin.VideoEngine.VSDKControls
{
    [Guid("26c5a78a-e212-4c55-ab67-ced6a39e0b62"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITimelineControl
    {
        // methods

        [DispId(100)]
        void AddDevice(int iKey, object deviceProxy, int iTrackId, string sCameraName);

        [DispId(101)]
        void RemoveDevice(int iKey);

        [DispId(102)]
        void ChangeDevice(int iKey, object deviceProxyNew);

        [DispId(103)]
        void ConnectDevice(int iKey);

        [DispId(104)]
        void DisconnectDevice(int iKey);

        /// <summary>
        /// The toolbar item arrives as a plain int; TimelineToolbarItem names values from 0 to 10.
        /// </summary>
        [DispId(105)]
        void ExecuteToolbarCommand(int iTimelineToolbarItem);

        [DispId(106)]
        void Replay(string sStartTime, string sEndTime);

        [DispId(107)]
        void Close();

        // event handlers

        [DispId(201)]
        void SelectedTimeRangeChanged();

        [DispId(202)]
        void SeekPerformed(string sTimestamp);

        [DispId(203)]
        void ToolbarCommand(string sCommand, string arg);

        // properties

        [DispId(1)]
        object PlaybackController();

        [DispId(2)]
        int DeviceCount();

        [DispId(3)]
        int ConnectedDevicesCount();

        [DispId(4)]
        string PlaybackTime();

        [DispId(5)]
        string SelectedTimeRange();

        [DispId(6)]
        bool TimeSet();

        [DispId(7)]
        bool KeepTime(); 
    }
}
