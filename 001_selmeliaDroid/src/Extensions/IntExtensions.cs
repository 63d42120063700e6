/*
 * Converts between dp and pixels using the system display density; ToPx rounds while ToDp
 * truncates, so 3 px at density 2 gives 1 dp.
 */
using Android.Content.Res;

namespace selmelia.Droid.Extensions
{
    public static class IntExtensions
    {
        public static int ToPx(this int dp)
        {
            return (int)(dp * Resources.System.DisplayMetrics.Density + 0.5f);
        }

        public static int ToDp(this int px)
        {
            return (int)(px / Resources.System.DisplayMetrics.Density);
        }
    }
}
