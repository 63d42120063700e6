/*
 * Wraps an inflated text field inside a vehicle-detail row and applies an optional input type
 * taken from the XML attributes. It reports every text change as a ValueChanged event that carries
 * no data, so listeners read Value themselves. Clicking the row focuses the field and toggles the
 * soft keyboard.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.Widget;
using selmelia.Core.Resources;

namespace selmelia.Droid.CustomControls
{
    [Register("selmelia.Droid.CustomControls.VehicleDetailEditTextView")]
    public class VehicleDetailEditTextView : BaseVehicleDetailView
    {
        public event EventHandler ValueChanged;

        private AppCompatEditText _editTextView;

        /// <summary>
        /// Init runs after the base constructor, so SetChildView is called on a base view that has
        /// already been constructed.
        /// </summary>
        public VehicleDetailEditTextView(Context context, IAttributeSet attrs) : base(context, attrs) => Init(context, attrs);

        private void Init(Context context, IAttributeSet attrs)
        {
            var view = LayoutInflater.From(Android.App.Application.Context).Inflate(Resource.Layout.customcontrol_vehicledetailedittextview, null);
            _editTextView = view.FindViewById<AppCompatEditText>(Resource.Id.vehicle_detail_edit_text_view);
            SetChildView(view);
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.VehicleDetailEditTextView);
            // If the inputType attribute is absent it reads as 0, which counts as unset and leaves
            // the layout's own input type in place.
            var inputTypeInt = typedArray.GetInt(Resource.Styleable.VehicleDetailEditTextView_inputType, 0);
            typedArray.Recycle();
            if (inputTypeInt != 0)
                _editTextView.InputType = (InputTypes)inputTypeInt;
            _editTextView.Hint = Strings.VehicleDetailNumberPickerDefaultText;
            _editTextView.TextChanged += EditTextViewOnTextChanged;
        }

        protected override void OnClicked()
        {
            base.OnClicked();
            // Focus is requested before the keyboard is toggled, so the keyboard input goes to
            // this field.
            _editTextView.RequestFocus();
            (Context.GetSystemService(Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager)?.ToggleSoftInput(0, 0);
        }

        private void EditTextViewOnTextChanged(object sender, TextChangedEventArgs e)
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Assigning Value in code changes the field's text, which also triggers TextChanged and
        /// therefore ValueChanged.
        /// </summary>
        public string Value { get => _editTextView.Text; set => _editTextView.Text = value; }
    }
}
