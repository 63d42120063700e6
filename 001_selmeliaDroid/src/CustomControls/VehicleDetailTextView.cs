/*
 * Detail tile that shows a single text value under the base heading. Its constructor runs after
 * the base has built the container, inflates a text layout and places it in the content area, and
 * Value then reads or writes that text.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace selmelia.Droid.CustomControls
{
    /// <summary>
    /// The registered Java name differs from the class name, so layout XML must refer to it by that
    /// name.
    /// </summary>
    [Register("selmelia.Droid.CustomControls.TextViewView")]
    public class VehicleDetailTextView : BaseVehicleDetailView
    {
        TextView _textView;

        public VehicleDetailTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        private void Init(Context context, IAttributeSet attrs)
        {
            View view = ((LayoutInflater)Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.TextViewView, null);
            _textView = view.FindViewById<TextView>(Resource.Id.TextView);

            SetChildView(view);
        }

        public string Value
        {
            get => _textView.Text;
            set => _textView.Text = value;
        }
    }
}
