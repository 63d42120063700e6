/*
 * Shows one vehicle's details in an Android fragment and lets the user edit them through MvvmCross
 * bindings to VehicleDetailViewModel. OnCreateView inflates the layout, sets captions from
 * Strings, and binds the text fields, pickers, heading controls and buttons to the view model. It
 * then applies the bindings, builds the subheading from the bound values, and hides the edit
 * fields if the bound demo flag is set. Cancel leads back through the top activity. The
 * presentation used for each request depends on whether the top activity is a
 * LoginContentActivity.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Droid.Activities;
using selmelia.Droid.Converter;
using selmelia.Droid.Infrastructure;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Presenters;
using Stroke = selmelia.Droid.Converter.StrokeOptionStringPickerItemsValueConverter;
using Cylinder = selmelia.Droid.Converter.IntStringPickerItemsValueConverter;
using Combustion = selmelia.Droid.Converter.CombustionOptionStringPickerItemsValueConverter;
using CSpace = selmelia.Droid.Converter.IntStringPickerSelectedItemValueConverter;
using Presentation = selmelia.Droid.Infrastructure.FragmentPresentationAttribute;
using SelectedItemValue = selmelia.Droid.Converter.StrokeOptionStringPickerSelectedItemValueConverter;
using YearsStringItems = selmelia.Droid.Converter.IntStringPickerItemsValueConverter;
using YearsSelectedItem = selmelia.Droid.Converter.IntStringPickerSelectedItemValueConverter;

namespace selmelia.Droid.Fragments
{
    [Presentation]
    public class VehicleDetailFragment : BaseFragment<VehicleDetailViewModel>, IMvxOverridePresentationAttribute
    {
        public bool IsDemoVehicle { get; set; }
        private Button save;
        private Button cancel;
        private AppCompatButton delete;
        private TextView heading;
        private TextView subheading;
        /// <summary>
        /// Set from the top activity's type while the view is built, and also a target of a
        /// view-model binding.
        /// </summary>
        private bool IsInLoginContentActivity;
        
        public VehicleDetailFragment()
        {
        }
        
        /// <summary>
        /// Xamarin.Android uses this constructor when it rebuilds the managed wrapper for a Java
        /// fragment that already exists.
        /// </summary>
        public VehicleDetailFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view the base returns is not used; the layout is inflated below with a binding
            // context instead.
            base.OnCreateView(inflater, container, savedInstanceState);
            
            // BindingInflate inflates inside this fragment's MvvmCross binding context. The null
            // root means the layout is not attached to the container here.
            var view = this.BindingInflate(Resource.Layout.fragment_vehicle_detail, null);
            heading = view.FindViewById<TextView>(Resource.Id.text_title);
            heading.Text = Strings.VehicleDetailViewTitle;

            subheading = view.FindViewById<TextView>(Resource.Id.text_subtitle);
            var titleName = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailEditTextView>(Resource.Id.settings_editview_name);
            titleName.Title = Strings.VehicleDetailName;
            
            var titleMaker = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailEditTextView>(Resource.Id.settings_editview_maker);
            titleMaker.Title = Strings.VehicleDetailMaker;
            
            var titleModel = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailEditTextView>(Resource.Id.settings_editview_model);
            titleModel.Title = Strings.VehicleDetailModel;
            
            var titleCapacity = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailEditTextView>(Resource.Id.settings_editview_capacity);
            titleCapacity.Title = Strings.VehicleDetailCapacity;
            
            var titlePower = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailEditTextView>(Resource.Id.settings_editview_power);
            titlePower.Title = Strings.VehicleDetailPower;
            
            var titleStroke = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailNumberPickerView>(Resource.Id.settings_numpickerview_stroke);
            titleStroke.Title = Strings.VehicleDetailStroke;
            
            var titleCylinder = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailNumberPickerView>(Resource.Id.settings_numpickerview_cylinder);
            titleCylinder.Title = Strings.VehicleDetailCylinder;
            
            var titleCombustion = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailNumberPickerView>(Resource.Id.settings_numpickerview_combustion);
            titleCombustion.Title = Strings.VehicleDetailCombustion;
            
            var titleYear = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailNumberPickerView>(Resource.Id.settings_numpickerview_year);
            titleYear.Title = Strings.VehicleDetailConstructionYear;
            
            var textview = view.FindViewById<selmelia.Droid.CustomControls.VehicleDetailTextView>(Resource.Id.settings_textview_box);
            textview.Title = Strings.BoxSettingsTitle;
            
            save = view.FindViewById<Button>(Resource.Id.button_save);
            save.Text = Strings.Save;
            cancel = view.FindViewById<Button>(Resource.Id.button_cancel);
            cancel.Text = Strings.AlertCancel;
            cancel.Click += SensorBackButtonOnClick;
            delete = view.FindViewById<AppCompatButton>(Resource.Id.button_delete);
            delete.Text = Strings.AlertDelete;

            // The check matches the exact runtime type, so a subclass of LoginContentActivity
            // gives false.
            IsInLoginContentActivity = TopActivity.GetType() == typeof(LoginContentActivity);
            
            var set = this.CreateBindingSet<VehicleDetailFragment, VehicleDetailViewModel>();

            set.Bind(this).For(x => x.IsDemoVehicle).To(x => x.IsDemoVehicle);
            set.Bind(this).For(x => x.IsInLoginContentActivity).To(x => x.IsInLoginContentActivity);
            
            set.Bind(titleName).For(x => x.Value).To(x => x.Name);
            set.Bind(titleMaker).For(x => x.Value).To(x => x.Make);
            set.Bind(titleModel).For(x => x.Value).To(x => x.Model);
            set.Bind(titleCapacity).For(x => x.Value).To(x => x.Capacity);
            set.Bind(titlePower).For(x => x.Value).To(x => x.Power);
            
            // Each picker takes two bindings. Items turns the view-model list into picker strings.
            // Value binds the selected entry and passes the same list as the converter parameter,
            // so the converter can relate the entry to the list.
            set.Bind(titleStroke).For(x => x.Items).To(x => x.Strokes).WithConversion<Stroke>();
            set.Bind(titleStroke).For(x => x.Value).To(x => x.Stroke).WithConversion<SelectedItemValue>(ViewModel.Strokes);
            set.Bind(titleCylinder).For(x => x.Items).To(x => x.Cylinders).WithConversion<Cylinder>();
            set.Bind(titleCylinder).For(x => x.Value).To(x => x.Cylinder).WithConversion<CSpace>(ViewModel.Cylinders);
            set.Bind(titleCombustion).For(x => x.Items).To(x => x.Combustions).WithConversion<Combustion>();
            // Same item/value pattern as the pickers above, using the combustion converters and
            // the Combustions list as parameter.
            set.Bind(titleCombustion).For(x => x.Value).To(x => x.Combustion).WithConversion<selmelia.Droid.Converter.CombustionOptionStringPickerSelectedItemValueConverter>(ViewModel.Combustions);
            set.Bind(titleYear).For(x => x.Items).To(x => x.ConstructionYears).WithConversion<YearsStringItems>();
            set.Bind(titleYear).For(x => x.Value).To(x => x.ConstructionYear).WithConversion<YearsSelectedItem>(ViewModel.ConstructionYears);
            
            // The last box is only shown, through a text view, and has no picker or conversion.
            set.Bind(textview).For(x => x.Value).To(x => x.LastBox);

            // Buttons bound to commands run that command on click and follow its CanExecute.
            set.Bind(save).To(x => x.SaveCommand);
            set.Bind(cancel).To(x => x.CancelCommand);
            set.Bind(delete).To(x => x.DeleteCommand);
            
            // Apply pushes the current view-model values into the controls. The reads of
            // titleMaker.Value, titleModel.Value and IsDemoVehicle below depend on running after
            // this.
            set.Apply();
            
            // Computed once and not bound, so editing make or model later leaves it stale. For
            // example, Make "VW" and Model "Golf" give "VW Golf"; two empty values give a single
            // space.
            subheading.Text = titleMaker.Value + " " + titleModel.Value;
            
            if (!IsDemoVehicle)
                return view;
            
            // For a demo vehicle every field and Save are hidden, while Cancel and Delete stay
            // visible and the subheading becomes the demo label.
            titleName.Visibility = ViewStates.Gone;
            titleMaker.Visibility = ViewStates.Gone;
            titleModel.Visibility = ViewStates.Gone;
            titleCapacity.Visibility = ViewStates.Gone;
            titlePower.Visibility = ViewStates.Gone;
            titleStroke.Visibility = ViewStates.Gone;
            titleCylinder.Visibility = ViewStates.Gone;
            titleCombustion.Visibility = ViewStates.Gone;
            titleYear.Visibility = ViewStates.Gone;
            textview.Visibility = ViewStates.Gone;
            save.Visibility = ViewStates.Gone;
            subheading.Text = Strings.DemoVehicle;
            return view;
        }

        private void SensorBackButtonOnClick(object sender, EventArgs e)
        {
            if (TopActivity.GetType() == typeof(MainView))
                ((MainView) TopActivity).IsBackButtonDisabled = false;
            TopActivity.OnBackPressed();
        }
        
        public override void OnDestroyView()
        {
            // After the base teardown, the Java peers of Save and Cancel are disposed and the
            // fields are nulled, so the fragment holds no dead view references.
            base.OnDestroyView();
            save.Dispose();
            save = null;
            cancel.Dispose();
            cancel = null;
        }

        /// <summary>
        /// Chosen at presentation time from the current top activity: inside LoginContentActivity
        /// the fragment is shown with LoginContentPresentation, otherwise with the default fragment
        /// presentation.
        /// </summary>
        public MvvmCross.Presenters.Attributes.MvxBasePresentationAttribute PresentationAttribute(
            MvvmCross.ViewModels.MvxViewModelRequest request)
        {
            return TopActivity.GetType() == typeof(LoginContentActivity) ? new LoginContentPresentation() : new FragmentPresentationAttribute();
        }
    }
}
