/*
 * Builds the sensor detail settings screen by inflating a binding-aware layout, filling its fixed
 * labels from the shared Strings resources and binding its sliders, texts, buttons and visibility
 * to SensorSettingsDetailViewModel. OnCreateView clears the host container and hands off to
 * SetFragment, which looks up every view and applies one binding set at the end.
 * PresentationAttribute picks how MvvmCross presents the fragment from the type of the top
 * activity. The back button is handled by an event rather than a command, so it can re-enable back
 * handling on MainView before the activity's back press runs.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Activities;
using selmelia.Droid.Bindings;
using selmelia.Droid.Converter;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Xamarin.RangeSlider;

namespace selmelia.Droid.Fragments.Settings
{
	[FragmentPresentation]
	public class SensorSettingsDetailFragment : BaseFragment<SensorSettingsDetailViewModel>, IMvxOverridePresentationAttribute
	{
		/// <summary>
		/// Holds the container passed to OnCreateView; it is only used there to clear the
		/// container's children.
		/// </summary>
		private ViewGroup _container;

		/// <summary>
		/// Android recreates fragments through a public parameterless constructor, so this must
		/// stay.
		/// </summary>
		public SensorSettingsDetailFragment()
		{
		}

		/// <summary>
		/// Used by Xamarin.Android when wrapping an existing Java-side instance.
		/// </summary>
		public SensorSettingsDetailFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_container = container;

			// The base view is not returned; the fragment's view is the one SetFragment builds.
			base.OnCreateView(inflater, container, savedInstanceState);

			// Expects a non-null container; its children are removed without requesting a new
			// layout pass before the new view is returned.
			_container.RemoveAllViewsInLayout();

			return SetFragment(savedInstanceState);
		}

		public View SetFragment(Bundle savedInstanceState)
		{
			// A null root returns the view unattached, leaving the fragment manager to add it to
			// the container.
			View fragment = this.BindingInflate(Resource.Layout.fragment_settings_sensor_detail, null);

			// The keyboard mode is set on the activity's window, not on the fragment, and nothing
			// here restores it when the fragment goes away.
			TopActivity.Window.SetSoftInputMode(SoftInput.AdjustResize);

			var heading = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_heading);

			var sensorImage = fragment.FindViewById<ImageView>(Resource.Id.fragment_settings_sensor_detail_image);

			var subHeadingTextView = fragment.FindViewById<TextView>(Resource.Id.fragment_sensor_settings_sub_heading);
			subHeadingTextView.Text = Strings.SettingsSensorSettingsSubHeading;

			var backButton = fragment.FindViewById<AppCompatButton>(Resource.Id.fragment_sensor_settings_back_button);
			backButton.Text = Strings.Back;
			// Back is wired as a click event, while save, delete and reset are bound to view model
			// commands below.
			backButton.Click += SensorBackButtonOnClick;

			var saveButton = fragment.FindViewById<AppCompatButton>(Resource.Id.fragment_sensor_settings_save_button);
			saveButton.Text = Strings.Save;

			var deleteHintTextView =
				fragment.FindViewById<TextView>(Resource.Id.fragment_sensor_settings_delete_hint);
			deleteHintTextView.Text = Strings.SettingsSensorDetailDeleteHint;

			var deleteButton = fragment.FindViewById<AppCompatButton>(Resource.Id.fragment_sensor_settings_delete_button);
			deleteButton.Text = Strings.SettingsSensorDetailDelete;
			// A Clear tint mode makes the tinted background draw transparent, leaving only the
			// button text visible.
			deleteButton.SupportBackgroundTintMode = PorterDuff.Mode.Clear;

			var resestButton = fragment.FindViewById<AppCompatButton>(Resource.Id.fragment_sensor_settings_reset_button);
			resestButton.Text = Strings.FactorySettingsSub;

			var sensorCustomTextView = fragment.FindViewById<TextView>(Resource.Id.fragment_sensor_settings_sensor_custom_name);
			sensorCustomTextView.Text = Strings.SettingsSensorDetailSensorCustomName;

			var sensorCustomName = fragment.FindViewById<AppCompatEditText>(Resource.Id.fragment_sensor_settings_sensor_custom_name_edittext);

			var sensorId = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_id_value);

			var sensorIdLabel = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_id);
			sensorIdLabel.Text = Strings.SettingsSensorDetailId;

			var divider = fragment.FindViewById<View>(Resource.Id.fragment_sensor_settings_divider);
			var layoutSensorId = fragment.FindViewById<LinearLayout>(Resource.Id.fragment_sensor_settings_layout_sensor_id);
			var valueRangeTitle = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_value_range);
			var valueRangeControl = fragment.FindViewById<RangeSliderControl>(Resource.Id.fragment_settings_sensor_detail_value_range_control);
			var valueRangeMin = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_value_range_min);
			var valueRangeMax = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_value_range_max);

			var cautionRangeLabel = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_caution_range);
			var cautionRangeControl = fragment.FindViewById<RangeSliderControl>(Resource.Id.fragment_settings_sensor_detail_caution_range_control);
			var cautionRangeMin = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_caution_range_min);
			var cautionRangeMax = fragment.FindViewById<TextView>(Resource.Id.fragment_settings_sensor_detail_caution_range_max);

			// Bindings are collected here and become active only when Apply runs at the end of
			// this method.
			var bindSet = this.CreateBindingSet<SensorSettingsDetailFragment, SensorSettingsDetailViewModel>();
			// Passes the standard fixed-point format "F0" (no decimals) to the converter as its
			// parameter.
			bindSet.Bind(valueRangeMax).To(x => x.RangeValueMax).WithConversion<StringDoubleConverter>("F0");
			bindSet.Bind(valueRangeMin).To(x => x.RangeValueMin).WithConversion<StringDoubleConverter>("F0");
			// The slider gets its full range from ValueRange, while its two thumbs follow ValueMin
			// and ValueMax. Both sliders share ThumbTextFormat.
			bindSet.Bind(valueRangeControl).For(BindingNames.RangeValues).To(x => x.ValueRange);
			bindSet.Bind(valueRangeControl).For(BindingNames.LowerValue).To(x => x.ValueMin);
			bindSet.Bind(valueRangeControl).For(BindingNames.UpperValue).To(x => x.ValueMax);
			bindSet.Bind(valueRangeControl).For(x => x.StepValue).To(x => x.ValuesStepValue);
			bindSet.Bind(valueRangeControl).For(x => x.TextFormat).To(x => x.ThumbTextFormat);
			bindSet.Bind(cautionRangeControl).For(BindingNames.RangeValues).To(x => x.CautionRange);
			bindSet.Bind(cautionRangeControl).For(BindingNames.LowerValue).To(x => x.CautionMin);
			bindSet.Bind(cautionRangeControl).For(BindingNames.UpperValue).To(x => x.CautionMax);
			bindSet.Bind(cautionRangeControl).For(x => x.StepValue).To(x => x.CautionStepValue);
			bindSet.Bind(cautionRangeControl).For(x => x.TextFormat).To(x => x.ThumbTextFormat);
			// The caution labels show ValueMin and ValueMax, the thumbs of the value slider, not
			// CautionMin and CautionMax.
			bindSet.Bind(cautionRangeMin).To(x => x.ValueMin).WithConversion<StringDoubleConverter>("F0");
			bindSet.Bind(cautionRangeMax).To(x => x.ValueMax).WithConversion<StringDoubleConverter>("F0");
			bindSet.Bind(cautionRangeLabel).To(x => x.SliderCautionHeader);
			bindSet.Bind(valueRangeTitle).To(x => x.SliderValueHeader);
			bindSet.Bind(heading).To(x => x.Heading);
			bindSet.Bind(sensorImage).For(BindingNames.ImageViewImageBinding).To(x => x.SensorType).WithConversion(EnumSensorTypeToImageUrlConverter.Instance);
			bindSet.Bind(saveButton).To(x => x.SaveCommand);
			bindSet.Bind(deleteButton).To(x => x.DeleteCommand);
			// Only opacity follows CanHandleDelete here; the button stays bound to DeleteCommand
			// either way.
			bindSet.Bind(deleteButton).For(x => x.Alpha).To(x => x.CanHandleDelete).WithConversion(BoolToAlpahValueConverter.Instance);
			bindSet.Bind(resestButton).To(x => x.FactorySettingsCommand);
			bindSet.Bind(sensorId).To(x => x.SensorId);
			bindSet.Bind(sensorCustomName).To(x => x.SensorNamedByUser);
			bindSet.Bind(sensorCustomName).For(x => x.Hint).To(x => x.SensorNamedByUserHint);
			// These four bindings put the divider, the ID layout, the ID value and its label on
			// the same SensorIdShow flag.
			bindSet.Bind(divider).For(v => v.Visibility).To(x => x.SensorIdShow).WithConversion(BoolToVisibilityStatesConverter.Instance);
			bindSet.Bind(layoutSensorId).For(v => v.Visibility).To(x => x.SensorIdShow).WithConversion(BoolToVisibilityStatesConverter.Instance);
			bindSet.Bind(sensorId).For(v => v.Visibility).To(x => x.SensorIdShow).WithConversion(BoolToVisibilityStatesConverter.Instance);
			bindSet.Bind(sensorIdLabel).For(v => v.Visibility).To(x => x.SensorIdShow).WithConversion(BoolToVisibilityStatesConverter.Instance);
			bindSet.Apply();

			return fragment;
		}

		/// <summary>
		/// MvvmCross calls this to override the class's [FragmentPresentation] attribute. The exact
		/// type comparison means subclasses of LoginContentActivity fall through to the default
		/// attribute.
		/// </summary>
		public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
		{
			if (TopActivity.GetType() == typeof(LoginContentActivity))
			{
				return new LoginContentPresentation();
			}

			return new FragmentPresentationAttribute();
		}

		/// <summary>
		/// When the top activity is a MainView, its back-button lock is cleared first so the
		/// following back press is not blocked; any other activity just gets OnBackPressed.
		/// </summary>
		void SensorBackButtonOnClick(object sender, EventArgs e)
		{
			if (TopActivity is MainView mainView)
			{
				mainView.IsBackButtonDisabled = false;
			}

			TopActivity.OnBackPressed();
		}
	}
}
