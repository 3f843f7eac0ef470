/*
 * Text forms of a duration for the timers of upgrades and rewards.
 */
using System;

namespace Utils
{
    public static class TimeUtils
    {
        /// <summary>Seconds as h:mm:ss, or mm:ss under an hour: 3725 gives "1:02:05", 65 gives "01:05".</summary>
        public static string Time2Str(int iTime)
        {
            if (iTime < 0)
                iTime = 0;
            int h = iTime / 3600, m = iTime / 60 % 60, s = iTime % 60;
            return h > 0 ? string.Format("{0}:{1:00}:{2:00}", h, m, s) : string.Format("{0:00}:{1:00}", m, s);
        }

        /// <summary>hh:mm:ss, with the days in front ("1d 02:03:04") when bShowDays is set and there are any.</summary>
        public static string TimeSpanToFormatString(TimeSpan span, bool bShowDays)
        {
            if (span < TimeSpan.Zero)
                span = TimeSpan.Zero;
            int hours = bShowDays ? span.Hours : (int)span.TotalHours;
            string time = string.Format("{0:00}:{1:00}:{2:00}", hours, span.Minutes, span.Seconds);
            return bShowDays && span.Days > 0 ? span.Days + "d " + time : time;
        }
    }
}
