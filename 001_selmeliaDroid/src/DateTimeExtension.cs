/*
 * Converts a Java Date into a UTC DateTime by adding its epoch milliseconds to 1970-01-01 UTC.
 */
using System;
using Java.Util;

namespace selmelia.Droid
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Date.Time counts milliseconds since the Unix epoch, so 1000 gives 1970-01-01 00:00:01
        /// UTC.
        /// </summary>
        public static DateTime ToUtcDateTime(this Date date)
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            return origin.AddMilliseconds(date.Time);
        }
    }
}
