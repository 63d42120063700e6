/*
 * Converts degrees to radians; 180 gives about 3.14159 and 90 about 1.5708.
 */
using System;

namespace selmelia.Core.Extensions
{
    public static class FloatExtensions
    {
        public static float ToRad(this float value)
        {
            return (float)(value * System.Math.PI) / 180;
        }
    }
}
