/*
 * Collects the two vehicle values needed before setup can go on, the cylinder count and the
 * stroke, through pop-up item pickers. OnCreateView fills the labels, wires the two picker rows to
 * click handlers, and binds the value texts, the continue control and a waiting indicator to the
 * view model. Each picker click opens an ItemPickerFragment. Its selection handler writes the
 * chosen value to the view model and then calls CanContinue, which makes the continue control
 * fully opaque once both values are set.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Droid.Bindings;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Init
{
    [LoginContentPresentation]
    public class VehicleRequiredSetupFragment : BaseFragment<VehicleRequiredSetupViewModel>
    {
        /// <summary>
        /// These are kept as fields because the selection handlers and CanContinue use them after
        /// OnCreateView returns.
        /// </summary>
        TextView _vehicleRequiredCylinderText;
        TextView _vehicleRequiredStrokeText;
        TextView _vehicleRequiredContinue;

        public VehicleRequiredSetupFragment() { }

        /// <summary>
        /// The Android runtime uses this constructor when it creates the managed wrapper for an
        /// existing Java object.
        /// </summary>
        public VehicleRequiredSetupFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            container.RemoveAllViewsInLayout();

            var v = this.BindingInflate(Resource.Layout.fragment_vehicle_required_setup, null);

            v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_title).Text = Strings.VehicleRequiredSetupTitle;
            v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_hint_1).Text = Strings.VehicleRequiredSetupHint1;
            v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_hint_2).Text = Strings.VehicleRequiredSetupHint2;

            _vehicleRequiredCylinderText = v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_cylinder_value);
            _vehicleRequiredCylinderText.Text = Strings.VehicleDetailNumberPickerDefaultText;
            v.FindViewById<View>(Resource.Id.vehicle_required_setup_cylinder_picker).Click += OnCylinderClicked;
            v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_cylinder_key).Text = Strings.VehicleRequiredSetupCylinder;

            _vehicleRequiredStrokeText = v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_stroke_value);
            _vehicleRequiredStrokeText.Text = Strings.VehicleDetailNumberPickerDefaultText;
            v.FindViewById<View>(Resource.Id.vehicle_required_setup_stroke_picker).Click += OnStrokeClicked;
            v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_stroke_key).Text = Strings.VehicleRequiredSetupStroke;

            _vehicleRequiredContinue = v.FindViewById<TextView>(Resource.Id.vehicle_required_setup_continue);
            _vehicleRequiredContinue.Text = Strings.VehicleRequiredSetupContinue;
            // Half opacity marks the control as not yet ready, and only CanContinue raises it.
            // This changes only the look, since clicks are still bound to ContinueCommand.
            _vehicleRequiredContinue.Alpha = 0.5F;

            // The object returned by the top activity's Waiting call is bound to WaitingModel
            // below.
            var waiting = this.TopActivity.Waiting();

            var set = this.CreateBindingSet<VehicleRequiredSetupFragment, VehicleRequiredSetupViewModel>();
            set.Bind(_vehicleRequiredStrokeText).To(x => x.StrokeText);
            set.Bind(_vehicleRequiredCylinderText).To(x => x.CylinderText);
            set.Bind(_vehicleRequiredContinue).For(BindingNames.Click).To(x => x.ContinueCommand);
            set.Bind(waiting).To(vm => vm.WaitingModel);
            set.Apply();

            return v;
        }

        void OnCylinderClicked(object sender, EventArgs e)
        {
            // The picker lists only the Value of each Cylinders entry, and the chosen string comes
            // back through OnItemSelected.
            var picker = new ItemPickerFragment(ViewModel.Cylinders.Select(x => x.Value).ToList(), string.Empty);
            picker.OnItemSelected += OnCylinderSelected;
            picker.Show(Activity.SupportFragmentManager, "ItemPickerFragment");
        }

        void OnCylinderSelected(object sender, string e)
        {
            var picker = sender as ItemPickerFragment;
            if (picker != null)
            {
                // Unsubscribing right away means a given picker instance runs this handler at most
                // once.
                picker.OnItemSelected -= OnCylinderSelected;
                // The picked text is parsed as an integer, so "4" becomes 4; the list values must
                // therefore be numeric text.
                ViewModel.Cylinder = Int32.Parse(e);
                CanContinue();
            }
        }

        /// <summary>
        /// Both Cylinder and Stroke must be non-null before the control turns fully opaque. The
        /// alpha is never lowered again here.
        /// </summary>
        void CanContinue()
        {
            if (ViewModel.Cylinder != null)
            {
                if (ViewModel.Stroke != null)
                {
                    _vehicleRequiredContinue.Alpha = 1f;
                }
            }
        }

        void OnStrokeClicked(object sender, EventArgs e)
        {
            var picker = new ItemPickerFragment(ViewModel.Strokes.Select(x => x.Value).ToList(), string.Empty);
            picker.OnItemSelected += OnStrokeSelected;
            picker.Show(Activity.SupportFragmentManager, "ItemPickerFragment");
        }

        void OnStrokeSelected(object sender, string e)
        {
            var picker = sender as ItemPickerFragment;
            if (picker != null)
            {
                picker.OnItemSelected -= OnStrokeSelected;
                // Strokes pairs a Key with the displayed Value, so the picked text is mapped back
                // to its Key before it is stored.
                var stroke = ViewModel.Strokes.FirstOrDefault(x => x.Value == e);
                ViewModel.Stroke = stroke.Key;
                CanContinue();
            }
        }
    }
}
