/*
 * Defines a timeline mark as a time interval, a MarkTypes value and a text.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Each type is its own bit, so types combine with OR, e.g. NormalRecording | Bookmark = 2 +
    /// 128 = 130; no member uses 8, and All, 0xFFFFFF, sets bits 0 to 23, covering every flag up to
    /// Accentuation at bit 17.
    /// </summary>
    [GuidAttribute("125B755D-A554-464d-932E-997728E846F5")]
    [FlagsAttribute]
    public enum MarkTypes
    {
        No = 0,
        NoRecording				= 1,
        NormalRecording         = 2,
        MotionRecording			= 4,
        VideoLossRecording		= 16,
        Audio					= 32,
        AtmPos                  = 64,
        Bookmark                = 128,
        AudioGraph              = 256,
        MotionGraph             = 512,
        VcaGraph                = 1024,
        Protected               = 2048,
        Clipmark                = 4096,
        Selection               = 8192,
        InputAlarmRecording     = 16384,
        ProgressBar             = 32768,
        Offline                 = 65536,
        Accentuation            = 131072,
        All						= 0xFFFFFF
    }

    /// <summary>
    /// Each value is the named span in seconds, e.g. _31_d is 31 × 86400 = 2678400.
    /// </summary>
    [GuidAttribute("C3E45673-BB62-41c4-8EA8-C8109FFB8F78")]
    public enum ZoomSteps
    {
        _1_min = 60,
        _15_min = 900,
        _1_h = 3600,
        _12_h = 43200,
        _1_d = 86400,
        _7_d = 604800,
        _31_d = 2678400  // approx. 1 month
    }

    [GuidAttribute("2FB403B8-FE30-4e37-8046-7483B2332906")]
    public interface IMark
    {
        ITimeInterval TimeInterval { get; set; }
        MarkTypes Type { get; set; }
        string Text { get; set; }
    }
}
