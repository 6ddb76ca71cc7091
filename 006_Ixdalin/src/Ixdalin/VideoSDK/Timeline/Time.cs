using System;
using Ixdalin.VideoSDK.MediaDatabase;

namespace Ixdalin.VideoSDK.Timeline
{
    /// <summary>
    /// Time helpers of the timeline. Mark offsets and hop borders count milliseconds since
    /// 2000-01-01 00:00 UTC, so a time before that gives 0.
    /// </summary>
    internal static class Time
    {
        private static readonly DateTime s_base2000 = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Creates the SDK's Time64 object through its coclass.
        /// </summary>
        public static Time64 CreateInstance()
        {
            return new Time64Class();
        }

        public static ulong getms2000(DateTime time)
        {
            long ticks = time.Ticks - s_base2000.Ticks;
            return ticks <= 0 ? 0UL : (ulong)(ticks / TimeSpan.TicksPerMillisecond);
        }

        public static DateTime getTime(ulong ms2000)
        {
            return s_base2000.AddMilliseconds(ms2000);
        }
    }
}
