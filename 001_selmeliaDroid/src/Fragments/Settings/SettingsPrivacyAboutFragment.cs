/*
 * Shows the about page of the privacy settings. OnCreateView clears the container, inflates the
 * layout, sets both heading labels to the same about text and loads a bundled HTML file into a web
 * view. OnDestroyView disposes and nulls those views after base cleanup. No view model binding is
 * set up here.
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
	using MvvmCross.Droid.Support.V4;
	using selmelia.Core.ViewModels.Settings;
	using MvvmCross.Platforms.Android.Binding.BindingContext;
	using MvvmCross;
	using selmelia.Droid.Helpers;
	using selmelia.Droid.Infrastructure;
	using Android.Graphics;
	using Android.Webkit;

	[FragmentPresentation]
	public class SettingsPrivacyAboutFragment : BaseFragment<AboutWebViewViewModel>
	{
		private ViewGroup _container;
		private View _main;
		private TextView _heading;
		private TextView _subHeading;
		private WebView _privacyAgbWebView;


		public SettingsPrivacyAboutFragment()
		{
		}


		public SettingsPrivacyAboutFragment(IntPtr javaReference, JniHandleOwnership transfer)
			  : base(javaReference, transfer)
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			_container = container;
			// Drops leftover views from the container before the new layout is built; a null
			// container would throw.
			_container.RemoveAllViewsInLayout();

			_main = this.BindingInflate(Resource.Layout.Fragment_Settings_Privacy_About, null);
			_heading = _main.FindViewById<TextView>(Resource.Id.settings_privacy_about_heading);
			_heading.Text = Core.Resources.Strings.SettingsPrivacyAbout;
			_subHeading = _main.FindViewById<TextView>(Resource.Id.settings_privacy_about_sub_heading);
			_subHeading.Text = Core.Resources.Strings.SettingsPrivacyAbout;
			_privacyAgbWebView = _main.FindViewById<WebView>(Resource.Id.settings_Privacy_About_WebView);
			_privacyAgbWebView.LoadUrl("file:///android_asset/webViewAbout.html");
			// A transparent background lets the layout behind the web view show through.
			_privacyAgbWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);

			return _main;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			_main.Dispose();
			_main = null;

			_heading.Dispose();
			_heading = null;

			_subHeading.Dispose();
			_subHeading = null;

			_privacyAgbWebView.Dispose();
			_privacyAgbWebView = null;
		}
	}
}
