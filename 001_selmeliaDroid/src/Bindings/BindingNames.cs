/*
 * Names under which the custom target bindings are registered and referred to, kept in one place
 * so both sides use the same strings.
 */
namespace selmelia.Droid.Bindings
{
    public static class BindingNames
    {
        public static string Image => "Image";

        public static string ImageColor => "ImageColor";

        public static string Click => "Click";

        public static string TextColor => "TextColor";

        public static string UpperValue => "UpperValue";

        public static string LowerValue => "LowerValue";

        public static string RangeValues => "RangeValues";

        /// <summary>
        /// Built with nameof, so these two names always match the binding class names.
        /// </summary>
        public static string MvxCachedImageViewUrlBinding => nameof(MvxCachedImageViewUrlBinding);

        public static string ImageViewImageBinding => nameof(ImageViewImageBinding);
    }
}
