/*
 * Shows the legal settings page with three rows, about, privacy and terms, each a tappable bar
 * holding a description and a value label. OnCreateView fills the labels from the shared strings,
 * binds each bar's click to the matching view model command, and scrolls the page back to a
 * position kept in the saved instance state when one is present. OnDestroyView disposes and nulls
 * each view it looked up.
 */
namespace selmelia.Droid.Fragments.Settings
{
	using System;
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using Android.Runtime;
	using Android.Views.InputMethods;
	using MvvmCross;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Droid.Support.V4;
	using selmelia.Core.ViewModels.Settings;
	using selmelia.Droid.Bindings;
	using selmelia.Droid.Infrastructure;
	using MvvmCross.Platforms.Android.Binding.BindingContext;

	[FragmentPresentation]
	public class SettingsLawFragment : BaseFragment<PrivacyViewModel>
	{
		private ViewGroup _container;
		private View _main;
		private ScrollView _srcollPrivacy;
		private TextView _heading;
		private TextView _subHeading;

		private TextView _aboutDescription;
		private TextView _aboutValue;

		private TextView _privacyDescription;
		private TextView _privacyValue;

		private TextView _termsDescription;
		private TextView _termsValue;

		/// <summary>
		/// Tappable row containers; clicks reach the view model through bindings on these bars, not
		/// through the labels inside them.
		/// </summary>
		private View _aboutBar;
		private View _privacyBar;
		private View _termsBar;

		private InputMethodManager _keyboard;


		public SettingsLawFragment()
		{
		}


		public SettingsLawFragment(IntPtr javaReference, JniHandleOwnership transfer)
			  : base(javaReference, transfer)
		{
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			_container = container;
			// Removes leftover views from the container before the new layout is inflated; a null
			// container would throw.
			_container.RemoveAllViewsInLayout();
			_main = this.BindingInflate(Resource.Layout.Fragment_Settings_Privacy_Agb, null);

			_aboutBar = _main.FindViewById<View>(Resource.Id.about_view);
			_privacyBar = _main.FindViewById<View>(Resource.Id.privacy_view);
			_termsBar = _main.FindViewById<View>(Resource.Id.terms_view);

			_srcollPrivacy = _main.FindViewById<ScrollView>(Resource.Id.settings_privacy_scroll_view);
			_heading = _main.FindViewById<TextView>(Resource.Id.settings_privacy_agb_heading);
			_heading.Text = Core.Resources.Strings.SettingsPrivacyText;
			_subHeading = _main.FindViewById<TextView>(Resource.Id.settings_privacy_agb_sub_heading);
			_subHeading.Text = Core.Resources.Strings.SettingsPrivacyText;

			_aboutDescription = _main.FindViewById<TextView>(Resource.Id.settings_agb_about_description);
			_aboutDescription.Text = Core.Resources.Strings.SettingsPrivacyAbout;
			_aboutValue = _main.FindViewById<TextView>(Resource.Id.settings_agb_about_value);
			_aboutValue.Text = Core.Resources.Strings.SettingsPrivacyOpen;

			_privacyDescription = _main.FindViewById<TextView>(Resource.Id.settings_agb_privacy_description);
			_privacyDescription.Text = Core.Resources.Strings.SettingsPrivacySubPrivacyValue;
			_privacyValue = _main.FindViewById<TextView>(Resource.Id.settings_agb_privacy_value);
			_privacyValue.Text = Core.Resources.Strings.SettingsPrivacyOpen;

			_termsDescription = _main.FindViewById<TextView>(Resource.Id.settings_agb_terms_description);
			_termsDescription.Text = Core.Resources.Strings.SettingsPrivacyTerms;
			_termsValue = _main.FindViewById<TextView>(Resource.Id.settings_agb_terms_value);
			// All three value labels show the same open text; only the descriptions differ per
			// row.
			_termsValue.Text = Core.Resources.Strings.SettingsPrivacyOpen;

			var bindingSet = this.CreateBindingSet<SettingsLawFragment, PrivacyViewModel>();
			// Binding the whole bar means a tap anywhere in the row runs its command; the three
			// Bind calls take effect only once Apply runs.
			bindingSet.Bind(_privacyBar)
					  .For(BindingNames.Click)
					  .To(x => x.PrivacyClickCommand);
			bindingSet.Bind(_aboutBar)
					  .For(BindingNames.Click)
					  .To(x => x.AboutClickCommand);
			bindingSet.Bind(_termsBar)
					  .For(BindingNames.Click)
					  .To(x => x.TermsClickCommand);
			bindingSet.Apply();


			// Looked up from the fragment's Context, which must be available when the view is
			// created.
			_keyboard = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);

			// With no saved state the null-conditional yields null and the restore is skipped.
			int[] position = savedInstanceState?.GetIntArray("scrollPrivacySettingsPosition");
			if (position != null)
			{
				// Entry 0 is the x and entry 1 the y scroll offset, e.g. {0, 640} scrolls to 640
				// pixels down; an array shorter than two would throw.
				_srcollPrivacy.ScrollTo(position[0], position[1]);
			}


			return _main;
		}

		public override void OnDestroyView()
		{
			// Base cleanup runs first, then each looked-up view is disposed and nulled; the
			// container and the input method manager are left as they are.
			base.OnDestroyView();

			_main.Dispose();
			_main = null;

			_srcollPrivacy.Dispose();
			_srcollPrivacy = null;

			_heading.Dispose();
			_heading = null;

			_subHeading.Dispose();
			_subHeading = null;

			_aboutDescription.Dispose();
			_aboutDescription = null;

			_aboutValue.Dispose();
			_aboutValue = null;

			_privacyDescription.Dispose();
			_privacyDescription = null;

			_privacyValue.Dispose();
			_privacyValue = null;

			_termsDescription.Dispose();
			_termsDescription = null;

			_termsValue.Dispose();
			_termsValue = null;

			_aboutBar.Dispose();
			_aboutBar = null;

			_privacyBar.Dispose();
			_privacyBar = null;

			_termsBar.Dispose();
			_termsBar = null;
		}
	}
}
