/*
 * Integer percentage and inclusive range helpers.
 */
using System;

namespace selmelia.Core.Extensions
{
    public static class IntExtensions
    {
        /// <summary>
        /// Multiplying before dividing keeps small maxima from truncating to zero early; 50 percent
        /// of 3 is 150 / 100 = 1.
        /// </summary>
        public static int ProzentToValue(this int value, int max)
        {
            return max * value / 100;
        }

        /// <summary>
        /// Both bounds count as inside: 5.IsWithin(1, 5) is true.
        /// </summary>
        public static bool IsWithin<T>(this T value, T minimum, T maximum)
            where T : System.IComparable<T>
        {
            if (value.CompareTo(minimum) < 0)
                return false;
            if (value.CompareTo(maximum) > 0)
                return false;
            return true;
        }
    }
}
