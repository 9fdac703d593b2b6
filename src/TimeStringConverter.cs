/*
 * Splits a second count into days, hours, minutes and seconds and formats them in one of two
 * countdown styles; a negative count is shown as zero.
 */
using System.Text;

/// <summary>
/// Writes a number of seconds as a countdown text.
/// </summary>
public static class TimeStringConverter
{
    public enum timeFormat
    {
        /// <summary>"1d 2h 3m 4s", leaving out leading zero parts.</summary>
        dayHourMinSec_Letters,
        /// <summary>"02-03-04" (hours-minutes-seconds).</summary>
        hourMinSec_Dashes
    }

    public static string SecToString(int seconds, timeFormat format)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        // For 93784 seconds: days 1, hours 93784/3600 = 26 % 24 = 2, minutes 1563 % 60 = 3, secs
        // 4, which gives "1d 2h 3m 4s".
        int days = seconds / 86400;
        int hours = seconds / 3600 % 24;
        int minutes = seconds / 60 % 60;
        int secs = seconds % 60;

        if (format == timeFormat.hourMinSec_Dashes)
        {
            // Days fold back into hours here, so 93784 seconds gives "26-03-04".
            return string.Format("{0:00}-{1:00}-{2:00}", days * 24 + hours, minutes, secs);
        }

        StringBuilder text = new StringBuilder();
        if (days > 0)
        {
            text.Append(days).Append("d ");
        }
        // Each part prints once any larger part did, so 3605 seconds gives "1h 0m 5s" and keeps
        // the zero minutes.
        if (days > 0 || hours > 0)
        {
            text.Append(hours).Append("h ");
        }
        if (days > 0 || hours > 0 || minutes > 0)
        {
            text.Append(minutes).Append("m ");
        }
        text.Append(secs).Append('s');
        return text.ToString();
    }
}
