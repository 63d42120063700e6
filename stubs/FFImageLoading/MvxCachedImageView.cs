// Stand-in for FFImageLoading.Cross.MvxCachedImageView: a plain image view that holds its image path; nothing is loaded.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace FFImageLoading.Cross
{
    [Register("ffimageloading.cross.MvxCachedImageView")]
    public class MvxCachedImageView : ImageView
    {
        public MvxCachedImageView(Context context) : base(context) { }
        public MvxCachedImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected MvxCachedImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public string ImagePath { get; set; }
    }
}
