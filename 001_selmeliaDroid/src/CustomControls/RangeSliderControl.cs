/*
 * Wraps the library range slider and registers it under a Java name so layouts can use it. Its
 * only change is to state restore: a saved state that is not a Bundle is replaced by a fresh
 * Bundle with MIN 0 and MAX 1 before the base restore runs.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using static Android.Views.ViewGroup;
using Xamarin.RangeSlider;

namespace selmelia.Droid.CustomControls
{   
    [Register("selmelia.Droid.CustomControls.RangeSliderControl")]
    public class RangeSliderControl : Xamarin.RangeSlider.RangeSliderControl
    {
        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java object.
        /// </summary>
        protected RangeSliderControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RangeSliderControl(Context context) : base(context)
        {
        }

        public RangeSliderControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RangeSliderControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public RangeSliderControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected override void OnRestoreInstanceState(IParcelable parcel)
        {
            if  (parcel is Bundle )
            {
                base.OnRestoreInstanceState(parcel);
            }
            else
            {
                // Any other parcel type is dropped, and the slider restores from this bundle
                // instead, which resets the range to 0 through 1.
                var bundle = new Bundle();
                bundle.PutFloat("MIN", 0);
                bundle.PutFloat("MAX", 1);

                base.OnRestoreInstanceState(bundle);
            }
        }
    }
}
