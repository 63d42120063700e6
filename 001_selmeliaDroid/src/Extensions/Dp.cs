/*
 * Scales a value by screen density and adds 0.5 for rounding, returning a double; 10 at density 2
 * gives 20.5.
 */
using Android.App;

namespace selmelia.Droid.Extensions
{
    public static class Dp
    {
        public static double GetDp(double input)
        {
            var context = Application.Context;
            float density = context.Resources.DisplayMetrics.Density;
            return input * density + 0.5;
        }
    }
}
