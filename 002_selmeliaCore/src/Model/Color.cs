using System;

namespace selmelia.Core.Model
{
    /// <summary>
    /// Color model.
    /// </summary>
    public class Color : IEquatable<Color>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:selmelia.Core.Model.Color"/> class.
        /// </summary>
        /// <param name="r">The red.</param>
        /// <param name="g">The green.</param>
        /// <param name="b">The blue.</param>
        /// <param name="alpha">The alpha.</param>
        public Color(byte r, byte g, byte b, byte alpha = 255)
        {
            // The byte overload stores the channels unchanged, so every value from 0 to 255 is
            // kept exactly.
            R = r;
            G = g;
            B = b;
            Alpha = alpha;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:selmelia.Core.Model.Color"/> class.
        /// </summary>
        /// <param name="r">The red.</param>
        /// <param name="g">The green.</param>
        /// <param name="b">The blue.</param>
        /// <param name="alpha">The alpha.</param>
        public Color(int r, int g, int b, int alpha = 255)
        {
            // The casts keep only the low eight bits and do not clamp, so 256 becomes 0 and -1
            // becomes 255 instead of an error.
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            Alpha = (byte)alpha;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:selmelia.Core.Model.Color"/> is dark color.
        /// Color is dark if the sum of the color values is less than 50% of full brightness
        /// </summary>
        /// <value><c>true</c> if is dark color; otherwise, <c>false</c>.</value>
        public bool IsDarkColor
        {
            get
            {
                // This is a weighted perceived brightness with weights 0.299, 0.587 and 0.114,
                // compared against half of 255. White gives 255, so it is not dark. Black gives 0,
                // so it is dark. Alpha is ignored, so a fully transparent colour can still count
                // as dark.
                return Math.Sqrt(0.299 * (R * R) + 0.587 * (G * G) + 0.114 * (B * B)) > 127.5
                    ? false
                    : true;
            }
        }

        /// <summary>
        /// Gets or sets the alpha.
        /// </summary>
        /// <value>The alpha.</value>
        public byte Alpha { get; set; }

        /// <summary>
        /// Gets or sets the blue.
        /// </summary>
        /// <value>The blue.</value>
        public byte B { get; set; }

        /// <summary>
        /// Gets or sets the green.
        /// </summary>
        /// <value>The green.</value>
        public byte G { get; set; }

        /// <summary>
        /// Gets or sets the red.
        /// </summary>
        /// <value>The red.</value>
        public byte R { get; set; }

        /// <summary>
        /// Gets black color.
        /// </summary>        
        public static Color Black
        {
            // Each palette getter returns a new instance on every call, so changing R, G, B or
            // Alpha on the result never affects later calls.
            get { return new Color(0, 0, 0, 255); }
        }

        /// <summary>
        /// Gets red color.
        /// </summary>
        public static Color Red
        {
            get { return new Color(255, 0, 0, 255); }
        }

        /// <summary>
        /// Gets white color.
        /// </summary>
        public static Color White
        {
            get { return new Color(255, 255, 255, 255); }
        }

        /// <summary>
        /// Gets creme color.
        /// </summary>
        public static Color CremeColor
        {
            get { return new Color(150, 150, 150, 255); }
        }

        /// <summary>
        /// Gets light color.
        /// </summary>
        public static Color LightColor
        {
            get { return new Color(246, 246, 246, 255); }
        }

        /// <summary>
        /// Gets caution area maximum color.
        /// </summary>
        public static Color CautionAreaMax
        {
            get { return new Color(223, 1, 1, 255); }
        }
        /// <summary>
        /// Gets caution area minimum color.
        /// </summary>
        public static Color CautionAreaMin
        {
            get { return new Color(0, 191, 255, 255); }
        }

        /// <summary>
        /// Gets caution area near maximum color.
        /// </summary>
        public static Color CautionAreaNearMax
        {
            get { return new Color(215, 223, 1, 255); }
        }

        /// <summary>
        /// Gets background color.
        /// </summary>
        public static Color BackgroundColor
        {
            get { return new Color(34, 34, 34, 255); }
        }

        /// <summary>
        /// Gets grey color.
        /// </summary>
        public static Color Grey
        {
            get { return new Color(165, 165, 165, 255); }
        }

        /// <summary>
        /// Gets green color use for sensor status ok.
        /// </summary>
        public static Color SensorStatusOK
        {
            get { return new Color(11, 97, 11, 255); }
        }

        /// <summary>
        /// Gets highlight color.
        /// </summary>       
        public static Color HighlightColor
        {
            get { return new Color(97, 11, 11, 255); }
        }

        /// <summary>
        /// Gets clear color .
        /// </summary>
        public static Color Clear
        {
            // Clear and Transparent hold the same values, so Equals treats them as equal.
            get { return new Color(0, 0, 0, 0); }
        }

        /// <summary>
        /// Gets green color.
        /// </summary>
        public static Color Green
        {
            get { return new Color(63, 155, 82, 255); }
        }

        /// <summary>
        /// Gets yellow color.
        /// </summary>        
        public static Color Yellow
        {
            get { return new Color(242, 239, 55, 255); }
        }

        /// <summary>
        /// Gets light blue color.
        /// </summary>        
        public static Color LightBlue
        {
            get { return new Color(109, 187, 255, 255); }
        }

        /// <summary>
        /// Gets the middle blue color.
        /// </summary>
        public static Color MiddleBlue
        {
            get { return new Color(0, 11, 105, 255); }
        }

        /// <summary>
        /// Gets the dark blue color.
        /// </summary>
        public static Color DarkBlue
        {
            get { return new Color(19, 105, 181, 255); }
        }

        /// <summary>
        /// Gets orange color.
        /// </summary>        
        public static Color Orange
        {
            get { return new Color(153, 97, 0, 255); }
        }

        /// <summary>
        /// Gets blue color.
        /// </summary>        
        public static Color Blue
        {
            get { return new Color(0, 68, 126, 255); }
        }

        /// <summary>
        /// Gets beige color.
        /// </summary>        
        public static Color Beige
        {
            get { return new Color(155, 124, 70, 255); }
        }

        /// <summary>
        /// Gets violet color.
        /// </summary>        
        public static Color Violet
        {
            get { return new Color(255, 62, 150, 255); }
        }

        /// <summary>
        /// Gets magenta color.
        /// </summary>        
        public static Color Magenta
        {
            get { return new Color(255, 0, 255, 255); }
        }

        /// <summary>
        /// Gets dark violet color.
        /// </summary>        
        public static Color DarkViolet
        {
            get { return new Color(148, 0, 211, 255); }
        }

        /// <summary>
        /// Gets royal blue color.
        /// </summary>        
        public static Color RoyalBlue
        {
            get { return new Color(72, 118, 255, 255); }
        }

        /// <summary>
        /// Gets sky blue color.
        /// </summary>        
        public static Color SkyBlue
        {
            get { return new Color(135, 206, 255, 255); }
        }

        /// <summary>
        /// Gets dark turquoise color.
        /// </summary>       
        public static Color DarkTurquoise
        {
            get { return new Color(0, 206, 209, 255); }
        }

        /// <summary>
        /// Gets cadet blue color.
        /// </summary>       
        public static Color CadetBlue
        {
            get { return new Color(95, 158, 160, 255); }
        }

        /// <summary>
        /// Gets chartreuse color.
        /// </summary>        
        public static Color Chartreuse
        {
            get { return new Color(118, 238, 0, 255); }
        }

        /// <summary>
        /// Gets olive color.
        /// </summary>        
        public static Color Olive
        {
            get { return new Color(192, 255, 62, 255); }
        }

        /// <summary>
        /// Gets gold color.
        /// </summary>        
        public static Color Gold
        {
            get { return new Color(255, 215, 0, 255); }
        }

        /// <summary>
        /// Gets dark orange color.
        /// </summary>        
        public static Color DarkOrange
        {
            get { return new Color(255, 140, 0, 255); }
        }

        /// <summary>
        /// Gets peachpuff color.
        /// </summary>        
        public static Color Peachpuff
        {
            get { return new Color(139, 119, 101, 255); }
        }

        /// <summary>
        /// Gets seashell color.
        /// </summary>        
        public static Color Seashell
        {
            get { return new Color(139, 134, 130, 255); }
        }

        /// <summary>
        /// Gets transparent color.
        /// </summary>        
        public static Color Transparent
        {
            get { return new Color(0, 0, 0, 0); }
        }

        /// <summary>
        /// Gets card background color.
        /// </summary>        
        public static Color CardBackGroundColor
        {
            get { return new Color(236, 237, 223, 255); }
        }

        /// <summary>
        /// Gets chartreuse4 color.
        /// </summary>        
        public static Color Chartreuse4
        {
            get { return new Color(69, 139, 0, 255); }
        }

        /// <summary>
        /// Gets kaki 4color.
        /// </summary>
        public static Color Kaki4
        {
            get { return new Color(139, 134, 78, 255); }
        }

        /// <summary>
        /// Gets darkorange4 color.
        /// </summary>        
        public static Color DarkOrange4
        {
            get { return new Color(139, 69, 0, 255); }
        }

        /// <summary>
        /// Gets steelblue4 color.
        /// </summary>        
        public static Color SteelBlue4
        {
            get { return new Color(54, 100, 139, 255); }
        }

        /// <summary>
        /// Gets dodgerblue4 color.
        /// </summary>        
        public static Color DodgerBlue4
        {
            get { return new Color(16, 78, 139, 255); }
        }

        /// <summary>
        /// Gets slateblue4 color.
        /// </summary>        
        public static Color SlateBlue4
        {
            get { return new Color(70, 60, 139, 255); }
        }

        /// <summary>
        /// Gets yellow4 color.
        /// </summary>        
        public static Color Yellow4
        {
            get { return new Color(139, 139, 0, 255); }
        }

        /// <summary>
        /// Gets goldenrod4 color.
        /// </summary>       
        public static Color GoldenRod4
        {
            get { return new Color(139, 105, 20, 255); }
        }

        /// <summary>
        /// Gets darkgoldenrod4 color.
        /// </summary>      
        public static Color DarkGoldenRod4
        {
            get { return new Color(139, 101, 8, 255); }
        }

        /// <summary>
        /// The alpha channel is listed first here, which differs from the constructor order of red,
        /// green, blue, alpha.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[Color: Alpha={0}, R={1}, G={2}, B={3}]", Alpha, R, G, B);
        }

        /// <summary>
        /// Two colours are equal only when all four channels match. Equality does not depend on the
        /// instance, so BarColor can compare fresh palette instances with each other.
        /// </summary>
        public bool Equals(Color other)
        {
            // A null argument is never equal to anything. This is a type check, since the == here
            // works on references because Color defines no operator.
            if (other == null)
            {
                return false;
            }

            return
                R == other.R
                && B == other.B
                && G == other.G
                && Alpha == other.Alpha;
        }
    }
}
