/*
 * Reads the current time as whole milliseconds since the Unix epoch, in UTC.
 */
using System;

namespace Core.Utils
{
    public static class Date
    {
        /// <summary>
        /// UTC milliseconds since 1970.
        /// </summary>
        public static long GetEpochTimeMills()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
