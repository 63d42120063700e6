/*
 * Shows the data protection text in a web view and picks how it is presented.
 * PresentationAttribute asks for a dialog when the top activity is the login content activity and
 * for a normal fragment otherwise. OnCreateView calls that same method to choose a mode: as a
 * fragment the back button is hidden and a saved scroll position is restored, and as a dialog the
 * back button is bound to BackCommand. OnDestroyView disposes and nulls the main view, scroll
 * view, headings and web view.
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
	using MvvmCross;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Droid.Support.V4;
	using selmelia.Core.ViewModels.Settings;
	using selmelia.Droid.Bindings;
	using MvvmCross.Platforms.Android.Binding.BindingContext;
	using Android.Graphics;
	using MvvmCross.Presenters;
	using MvvmCross.Presenters.Attributes;
	using MvvmCross.ViewModels;
	using selmelia.Droid.Infrastructure;

	[FragmentPresentation]
	public class SettingsPrivacyDataProtectionFragment : BaseFragment<PrivacyWebViewViewModel>, IMvxOverridePresentationAttribute
	{
		private ViewGroup _container;
		private View _main;
		private ScrollView _srcollPrivacy;
		private TextView _heading;
		private TextView _subHeading;
		private Android.Webkit.WebView _privacyWebView;
		private ImageView _backButtonDataProtectionDialog;


		public SettingsPrivacyDataProtectionFragment()
		{
		}


		public SettingsPrivacyDataProtectionFragment(IntPtr javaReference, JniHandleOwnership transfer)
			  : base(javaReference, transfer)
		{
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			_container = container;
			_container.RemoveAllViewsInLayout();
			_main = this.BindingInflate(Resource.Layout.Fragment_Settings_Privacy_DataProtection, null);
			_srcollPrivacy = _main.FindViewById<ScrollView>(Resource.Id.settings_privacy_data_protection_scroll_view);

			_heading = _main.FindViewById<TextView>(Resource.Id.settings_privacy_data_protection_heading);
			_heading.Text = Core.Resources.Strings.SettingsPrivacySubPrivacyValue;
			_subHeading = _main.FindViewById<TextView>(Resource.Id.settings_privacy_data_protection_sub_heading);
			_subHeading.Text = Core.Resources.Strings.SettingsPrivacySubPrivacyValue;

			_backButtonDataProtectionDialog = _main.FindViewById<ImageView>(Resource.Id.back_button);

			// A null request is passed because the choice depends only on the top activity; the
			// exact type check means only a plain FragmentPresentationAttribute counts as fragment
			// mode, so the dialog case takes the else branch.
			if (PresentationAttribute(null).GetType() == typeof(FragmentPresentationAttribute))
			{
				_backButtonDataProtectionDialog.Visibility = ViewStates.Gone;
				// Entry 0 is the x and entry 1 the y offset; with no saved state the
				// null-conditional yields null and nothing scrolls.
				int[] savedInstancePosition = savedInstanceState?.GetIntArray("scrollPrivacyWebViewSettingsPosition");
				if (savedInstancePosition != null)
				{
					_srcollPrivacy.ScrollTo(savedInstancePosition[0], savedInstancePosition[1]);
				}
			}
			else
			{
				// In dialog mode the back button stays visible and tapping it runs BackCommand.
				var set = this.CreateBindingSet<SettingsPrivacyDataProtectionFragment, PrivacyWebViewViewModel>();
				set.Bind(_backButtonDataProtectionDialog)
						  .For(BindingNames.Click)
						  .To(x => x.BackCommand);
				set.Apply();
			}


			_privacyWebView = _main.FindViewById<Android.Webkit.WebView>(Resource.Id.settings_Privacy_DataProtection_WebView);

			_privacyWebView.SetBackgroundColor(Color.Transparent);
			_privacyWebView.LoadUrl("file:///android_asset/webViewPrivacy.html");

			return _main;
			
		}

		/// <summary>
		/// Because the activity type is compared exactly, a subclass of LoginContentActivity still
		/// gets the fragment attribute.
		/// </summary>
		public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
		{
			if (TopActivity.GetType() == typeof(Activities.LoginContentActivity))
			{
				return new DialogPresentationInitial();
			}
		
			return new FragmentPresentationAttribute();
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			_main.Dispose();
			_main = null;

			_srcollPrivacy.Dispose();
			_srcollPrivacy = null;

			_heading.Dispose();
			_heading = null;

			_subHeading.Dispose();
			_subHeading = null;

			_privacyWebView.Dispose();
			_privacyWebView = null;
		}
	}
}
