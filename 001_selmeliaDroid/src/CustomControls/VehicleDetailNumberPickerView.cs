/*
 * Shows a chosen value as a text label inside a vehicle-detail row. Clicking the row opens an
 * ItemPickerFragment over the current activity, seeded with Items and the current Value. A
 * selection writes back to Value and raises ValueChanged. Assigning Value directly updates only
 * the label and raises no event.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using selmelia.Core.Resources;
using selmelia.Droid.Fragments;
using Plugin.CurrentActivity;

namespace selmelia.Droid.CustomControls
{
    [Register("selmelia.Droid.CustomControls.VehicleDetailNumberPickerView")]
    public class VehicleDetailNumberPickerView : BaseVehicleDetailView
    {
        public event EventHandler ValueChanged;
        private TextView _numberPicker;


        public VehicleDetailNumberPickerView(Context context, IAttributeSet attrs) : base(context, attrs) => Init(context);

        private void Init(Context context)
        {
            var view = LayoutInflater.From(Android.App.Application.Context).Inflate(Resource.Layout.customcontrol_vehicledetailpickerview, null);
            _numberPicker = view.FindViewById<TextView>(Resource.Id.lbl_value_number_picker_view);
            SetChildView(view);
        }

        protected override void OnClicked()
        {
            base.OnClicked();
            // The label text is passed as the current selection, so an unset value arrives as the
            // placeholder string rather than as empty.
            var fragment = new ItemPickerFragment(Items, Value);
            var activity = CrossCurrentActivity.Current.Activity as AppCompatActivity;
            fragment.OnItemSelected += ItemPickerOnOnItemSelected;
            fragment.Show(activity?.SupportFragmentManager, "ItemPickerFragment");
        }

        private void ItemPickerOnOnItemSelected(object sender, string e)
        {
            Value = e;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<string> Items { get; set; }
        /// <summary>
        /// Null or empty input shows the placeholder. For example, after Value = "" the getter
        /// returns the placeholder text, not "".
        /// </summary>
        public string Value { get => _numberPicker.Text; set => _numberPicker.Text = string.IsNullOrEmpty(value) ? Strings.VehicleDetailNumberPickerDefaultText : value; }
    }
}
