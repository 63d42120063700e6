// The Droid value converters that the layouts bind through, called as a binding calls them.
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics.Drawables;
using Android.Views;
using selmelia.Contracts.Enums;
using selmelia.Droid;
using selmelia.Droid.Converter;
using Xunit;
using AndroidColor = Android.Graphics.Color;
using ColorModel = selmelia.Core.Model.Color;

namespace selmelia.Tests.Droid
{
    /// <summary>
    /// Each test calls Convert or ConvertBack directly with the target type a binding passes;
    /// DotToComma and StringDouble also depend on the thread's current cultures, which those tests
    /// set and then restore in finally blocks.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Passed as the culture argument in every call, so no result hangs on the machine's locale
        /// through that argument.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        [Fact]
        public void Visibility_FollowsFlagAndCount()
        {
            // A two-way mapping on the shared instance: true and Visible, false and Gone, checked
            // in both directions.
            var flag = BoolToVisibilityStatesConverter.Instance;
            Assert.Equal(ViewStates.Visible, flag.Convert(true, typeof(ViewStates), null, Culture));
            Assert.Equal(ViewStates.Gone, flag.Convert(false, typeof(ViewStates), null, Culture));
            Assert.Equal(false, flag.ConvertBack(ViewStates.Gone, typeof(bool), null, Culture));
            Assert.Equal(true, flag.ConvertBack(ViewStates.Visible, typeof(bool), null, Culture));

            // The "no sensors" hint shows only while the list is empty.
            var count = Converters.NumberToVisibilityConverter;
            // The count converter is not a plain non-zero-shows mapping: 0 gives Visible and 3
            // gives Gone.
            Assert.Equal(ViewStates.Visible, count.Convert(0, typeof(ViewStates), null, Culture));
            Assert.Equal(ViewStates.Gone, count.Convert(3, typeof(ViewStates), null, Culture));
        }

        [Fact]
        public void Alpha_DimsWhenFalse()
        {
            // True gives full opacity 1 and false half, 0.5; ConvertBack maps exactly these values
            // back.
            var alpha = BoolToAlpahValueConverter.Instance;
            Assert.Equal(1f, alpha.Convert(true, typeof(float), null, Culture));
            Assert.Equal(0.5f, alpha.Convert(false, typeof(float), null, Culture));
            Assert.Equal(false, alpha.ConvertBack(0.5f, typeof(bool), null, Culture));
            Assert.Equal(true, alpha.ConvertBack(1f, typeof(bool), null, Culture));
        }

        [Fact]
        public void Colour_ModelAndAndroidColourBothWays()
        {
            // The constructor takes red, green, blue and alpha; an alpha of 128 checks that alpha
            // is carried over, not forced opaque.
            var model = new ColorModel(10, 20, 30, 128);
            var android = (AndroidColor)Converters.ColorConverter.Convert(model, typeof(AndroidColor), null, Culture);
            Assert.Equal((10, 20, 30, 128), (android.R, android.G, android.B, android.A));
            // The round trip must give a model equal to the original.
            Assert.Equal(model, (ColorModel)Converters.ColorConverter.ConvertBack(android, typeof(ColorModel), null, Culture));

            var image = new ColorToImagepathConverter();
            Assert.Equal("res:vehicleactivered", image.Convert(ColorModel.Red, typeof(string), null, Culture));
            // White gets the green image, so it is not only green that maps there.
            Assert.Equal("res:vehicleactivegreen", image.Convert(ColorModel.White, typeof(string), null, Culture));
        }

        [Fact]
        public void RssiImage_IsADrawable()
        {
            // Only the result type is checked: -60 must give some drawable.
            Assert.IsAssignableFrom<Drawable>(new RssiToImageConverter().Convert(-60, typeof(Drawable), null, Culture));
        }

        [Fact]
        public void DotToComma_OutsideEnUsAndBack()
        {
            // The converter follows CurrentUICulture, not the culture argument: that argument is
            // invariant throughout, yet the results differ between de-DE and en-US.
            var previous = CultureInfo.CurrentUICulture;
            var converter = new DotToCommaConverter();
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("1,5", converter.Convert("1.5", typeof(string), null, Culture));
                Assert.Equal("1.5", converter.ConvertBack("1,5", typeof(string), null, Culture));

                CultureInfo.CurrentUICulture = new CultureInfo("en-US");
                // Under en-US the dot is left as it is.
                Assert.Equal("1.5", converter.Convert("1.5", typeof(string), null, Culture));
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }

        [Fact]
        public void StringDouble_FormatsWithTheBindingParameter()
        {
            // CurrentCulture, not the UI culture, is set to invariant here, so the "F0" format
            // passed as the parameter rounds 99.6 to "100" on any machine.
            var previous = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = Culture;
                Assert.Equal("100", new StringDoubleConverter().Convert(99.6, typeof(string), "F0", Culture));
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        [Fact]
        public void SensorTypeImages_AreTheIconDrawables()
        {
            // The singleton and the Converters member must both map NoSensor to the same drawable
            // id.
            Assert.Equal(Resource.Drawable.icon_nosensor, EnumSensorTypeToImageUrlConverter.Instance.Convert(SensorTypeOption.NoSensor, typeof(int), null, Culture));
            Assert.Equal(Resource.Drawable.icon_nosensor, Converters.SensorTypeToImageIdConverter.Convert(SensorTypeOption.NoSensor, typeof(int), null, Culture));
        }

        [Fact]
        public void PickerItems_ListLabelsAndMapTheSelection()
        {
            var strokes = new Dictionary<StrokeOption, string> { { StrokeOption.Two, "2-stroke" }, { StrokeOption.Four, "4-stroke" } };
            // The picker items converter returns the labels in the dictionary's order.
            Assert.Equal(new[] { "2-stroke", "4-stroke" }, (IEnumerable<string>)Converters.StrokeOptionStringPickerItemsValueConverter.Convert(strokes, typeof(object), null, Culture));

            var selected = new StrokeOptionStringPickerSelectedItemValueConverter();
            // The dictionary is passed as the parameter: Four maps to its label and ConvertBack
            // looks a label up, so "2-stroke" gives Two, while the unknown "6-stroke" gives null.
            Assert.Equal("4-stroke", selected.Convert(StrokeOption.Four, typeof(string), strokes, Culture));
            Assert.Equal((object)StrokeOption.Two, selected.ConvertBack("2-stroke", typeof(StrokeOption?), strokes, Culture));
            Assert.Null(selected.ConvertBack("6-stroke", typeof(StrokeOption?), strokes, Culture));
        }
    }
}
