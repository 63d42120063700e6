// Stand-in for Xamarin.RangeSlider.RangeSliderControl: holds its range and selected values and raises the change events; nothing is drawn.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Xamarin.RangeSlider
{
    public class RangeSliderControl : View
    {
        float _min, _max = 1, _selMin, _selMax = 1;
        protected RangeSliderControl(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public RangeSliderControl(Context context) : base(context) { }
        public RangeSliderControl(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RangeSliderControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RangeSliderControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public float StepValue { get; set; }
        public string TextFormat { get; set; }
        public event EventHandler LowerValueChanged;
        public event EventHandler UpperValueChanged;
        public float GetSelectedMinValue() => _selMin;
        public float GetSelectedMaxValue() => _selMax;
        public void SetSelectedMinValue(float value, bool notify)
        {
            _selMin = Math.Max(_min, Math.Min(value, _selMax));
            if (notify) LowerValueChanged?.Invoke(this, EventArgs.Empty);
        }
        public void SetSelectedMaxValue(float value, bool notify)
        {
            _selMax = Math.Min(_max, Math.Max(value, _selMin));
            if (notify) UpperValueChanged?.Invoke(this, EventArgs.Empty);
        }
        public void SetRangeValues(float minValue, float maxValue)
        {
            _min = minValue; _max = maxValue;
            _selMin = Math.Max(_min, Math.Min(_selMin, _max)); _selMax = Math.Max(_selMin, Math.Min(_selMax, _max));
        }
        /// <summary>
        /// Reads only the two selected values, and only from a Bundle; any other state is ignored.
        /// The base View method is never called here, although Android requires a view's override
        /// to call it.
        /// </summary>
        protected override void OnRestoreInstanceState(IParcelable state)
        {
            if (state is Bundle b) { _selMin = b.GetFloat("MIN"); _selMax = b.GetFloat("MAX"); }
        }
    }
}
