/*
 * Rounds a double to a number of decimal places, or, for a negative precision, to tens, hundreds
 * and so on.
 */
using System;

namespace selmelia.Core.Extensions
{
    public static class RoundDoubleExtension
    {
        public static double Round(this double value, int precision)
        {
            if (precision < -4 && precision > 15)
            {
                throw new ArgumentOutOfRangeException(nameof(precision), "Must be and integer between -4 and 15");
            }
            // Non-negative precision goes straight to Math.Round, which rounds midpoints to even.
            if (precision >= 0)
                return Math.Round(value, precision);

            // Negative values are rounded as their magnitude and then negated, so halves move away
            // from zero on both sides.
            if (value < 0)
                return -(-value).Round(precision);
            // precision is reused to hold the power of ten, so -2 becomes 100. Then 1234 gets 50
            // added to make 1284, and subtracting the remainder 84 leaves 1200. Likewise 1250
            // becomes 1300, whose remainder is 0, so it stays 1300.
            precision = (int)Math.Pow(10, Math.Abs(precision));
            value += 5 * (float)precision / 10; // .5 is unnecessary
            return Math.Round(value - (value % precision), 0, MidpointRounding.AwayFromZero);
        }
    }
}
