/*
 * Declares the two enums passed across the search interfaces: EventTypeEnum is the argument of
 * ISearchSession.AddEventFilter, and SearchTypeEnum is the argument of CreateSearchSession and the
 * Type argument of the result and timeline callbacks.
 */
#pragma warning disable 1591

namespace Ixdalin.VideoSDK.MediaDatabase
{
    using System.Runtime.InteropServices;
    using Ixdalin.VideoSDK.GCALib;
    
    /// <summary>
    /// Values are explicit because only the numbers cross COM; numbering jumps from 17 to 20, so
    /// members must keep their values rather than be renumbered to close the gap.
    /// </summary>
    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.MediaDatabase.EventTypeEnum")]
    public enum EventTypeEnum
    {
        
        eteNone = 0,
        
        eteContact = 1,
        
        eteRelay = 2,
        
        eteVideoSignal = 3,
        
        eteMotion = 4,
        
        eteSystem = 5,
        
        eteVideoRecorded = 6,
        
        eteAudioRecorded = 7,
        
        eteVideoLoss = 8,
        
        eteProtected = 9,
        
        eteOffline = 10,

        eteBookmark = 11,
        
        eteRemoteAlarm = 12,
        
        etePreAlarmRecording = 13,
        
        eteAlarmRecording = 14,
        
        eteMotionRecording = 15,
        
        eteVideoLossRecording = 16,
        
        eteRemoteAlarmRecording = 17,
        
        eteContactTrigger = 20,
        
        eteMotionTrigger = 21,
        
        eteTextTrigger = 22,
        
        eteText = 23,
        
        eteRestricted = 24,
    }

    [TypeIdentifierAttribute("157E83C8-70E4-4797-847C-5ADCA62A8797", "Ixdalin.VideoSDK.MediaDatabase.SearchTypeEnum")]
    public enum SearchTypeEnum
    {
        
        steTimeline = 0,
        
        steContinuousTimeline = 1,
        
        steEvent = 2,
        
        steProtectedClip = 3,
        
        steTrack = 4,
        
        steVca = 5,
        
        steVcaConfig = 6,
        
        steDataSize = 7,
        
        steTrackWithRecording = 8,
        
        steAlarmText = 9,
        
        steCertificate = 10,
    }
}
