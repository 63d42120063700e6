/*
 * Converts between model and Android colors. Model channels are cast to int, so fractions are
 * truncated, and alpha moves from the first argument to the last.
 */
using Android.Graphics;
using ColorModel = selmelia.Core.Model.Color;

namespace selmelia.Droid.Extensions
{
    public static class ColorExtension
    {
        public static Color ToColor(this ColorModel color) => Color.Argb((int)color.Alpha, (int)color.R, (int)color.G, (int)color.B);

        public static ColorModel ToModelColor(this Color color) => new ColorModel(color.R, color.G, color.B, color.A);
    }
}
