using System;
using System.Globalization;

namespace Mivolor.VMS
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Extracts the current locale time with long time pattern and ms.
        /// </summary>
        public static string ToLongTimeWithMs(this DateTime time)
        {
            // Uses the 12-hour form only when the culture's long pattern is exactly "h:mm:ss tt";
            // any other pattern gets 24-hour. Example: 21:05:07.042 gives "09:05:07.042 PM" or
            // "21:05:07.042".
            if ("h:mm:ss tt" == CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern)
                return time.ToString("hh:mm:ss.fff tt");
            else
                return time.ToString("HH:mm:ss.fff");
        }

        /// <summary>
        /// Extracts the current locale time with long time pattern, zeroing the first digit.
        /// </summary>
        public static string ToLongTimeWithZero(this DateTime time)
        {
            if ("h:mm:ss tt" == CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern)
                return time.ToString("hh:mm:ss tt");
            else
                return time.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Extracts the current locale time with short time pattern, zeroing the first digit.
        /// </summary>
        public static string ToShortTimeWithZero(this DateTime time)
        {
            // Same rule for the short pattern: "09:05 PM" versus "21:05".
            if ("h:mm tt" == CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern)
                return time.ToString("hh:mm tt");
            else
                return time.ToString("HH:mm");
        }
    }
}
