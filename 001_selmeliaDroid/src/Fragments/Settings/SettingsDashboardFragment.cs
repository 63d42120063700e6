/*
 * Shows a settings dashboard page in a web view whose address comes from the view model's
 * DashboardUrl through an MvvmCross binding, with back and forward buttons that step through the
 * web view's history. OnCreateView builds and wires the views and applies the binding, and
 * OnDestroyView disposes and nulls them again. The web view client is the only object that
 * outlives a view: the constructor makes it, and OnCreateView remakes it only after a destroy has
 * cleared it.
 */
namespace selmelia.Droid.Fragments.Settings
{
	using System;
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using Android.Webkit;
	using Android.Runtime;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Droid.Support.V4;
	using selmelia.Core.ViewModels.Settings;
	using MvvmCross.Platforms.Android.Binding.BindingContext;
	using selmelia.Droid.Converter;
	using Android.Graphics;
	using selmelia.Droid.Helpers;
	using MvvmCross;
	using MvvmCross.Presenters;
	using MvvmCross.Presenters.Attributes;
	using MvvmCross.ViewModels;
	using selmelia.Droid.Infrastructure;

	[FragmentPresentation]
	public class SettingsDashboardFragment : BaseFragment<DashBoardViewModel>
	{
		private View _view;
		private ViewGroup _container;
		private BindableWebView _webViewDashboard;
		private View _backButton;
		private View _forwardButton;
		private SelmeliaWebViewClient _selmeliaWebViewClient;
		private TextView _settingsDashboardHeading;
		/// <summary>
		/// Held for the life of the view and cleared in OnDestroyView.
		/// </summary>
		private MvxFluentBindingDescriptionSet<SettingsDashboardFragment, DashBoardViewModel> binding;


		public SettingsDashboardFragment() : base()
		{
			// The client is created once per fragment instance; OnCreateView creates a new one
			// when OnDestroyView has disposed and nulled it.
			_selmeliaWebViewClient = new SelmeliaWebViewClient();
		}


		public SettingsDashboardFragment(IntPtr javaReference, JniHandleOwnership transfer)
			 : base(javaReference, transfer)
		{
			_selmeliaWebViewClient = new SelmeliaWebViewClient();
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_container = container;
			// Clears whatever views the container still holds before the new layout is inflated; a
			// null container would throw here.
			_container.RemoveAllViewsInLayout();

			base.OnCreateView(inflater, container, savedInstanceState);

			// Inflated with a null parent, so the layout is not attached here; the returned view
			// is what the fragment displays.
			_view = this.BindingInflate(Resource.Layout.Fragment_Settings_Dashboard, null);

			_webViewDashboard = _view.FindViewById<BindableWebView>(Resource.Id.settingsDashboardWebview);
			_settingsDashboardHeading = _view.FindViewById<TextView>(Resource.Id.settingsDashboardHeading);
			_settingsDashboardHeading.Text = Core.Resources.Strings.SettingsDashboardText;

			if (_selmeliaWebViewClient == null)
			{
				_selmeliaWebViewClient = new SelmeliaWebViewClient();
			}
			_webViewDashboard.SetWebViewClient(_selmeliaWebViewClient);
			// JavaScript and DOM storage are turned on before the binding is applied, so the first
			// bound page loads with them enabled.
			_webViewDashboard.Settings.JavaScriptEnabled = true;
			_webViewDashboard.Settings.DomStorageEnabled = true;

			// A transparent background lets the layout behind the web view show through.
			_webViewDashboard.SetBackgroundColor(Android.Graphics.Color.Transparent);

			_backButton = _view.FindViewById<View>(Resource.Id.back_button);
			_backButton.Click += BackButtonOnClick;
			_forwardButton = _view.FindViewById<View>(Resource.Id.forward_button);
			_forwardButton.Click += ForwardButtonOnClick;

			binding = this.CreateBindingSet<SettingsDashboardFragment, DashBoardViewModel>();
			// Each DashboardUrl value passes through WebViewEmptyUrlConverter before it reaches
			// the web view's BindableUrl.
			binding.Bind(_webViewDashboard)
			   .For(view => view.BindableUrl)
			   .To(viewModel => viewModel.DashboardUrl)
			   .WithConversion(Converters.WebViewEmptyUrlConverter, null);
			binding.Apply();

			return _view;
		}

		private void ForwardButtonOnClick(object sender, EventArgs e)
		{
			// At the newest history entry CanGoForward is false, so the tap does nothing.
			if (_webViewDashboard.CanGoForward())
			{
				_webViewDashboard.GoForward();
			}
		}

		private void BackButtonOnClick(object sender, EventArgs e)
		{
			// At the first history entry CanGoBack is false, so the tap does nothing.
			if (_webViewDashboard.CanGoBack())
			{
				_webViewDashboard.GoBack();
			}
		}

		public override void OnDestroyView()
		{
			// Base cleanup runs first; after that each held view is disposed and nulled, so none
			// may be used until OnCreateView runs again.
			base.OnDestroyView();

			_view.Dispose();
			_view = null;

			_webViewDashboard.Dispose();
			_webViewDashboard = null;

			_backButton.Dispose();
			_backButton = null;

			_settingsDashboardHeading.Dispose();
			_settingsDashboardHeading = null;

			if (_forwardButton != null)
			{
				_forwardButton.Dispose();
				_forwardButton = null;
			}

			// Guarded because the client is nulled after a destroy until OnCreateView recreates
			// it.
			if (_selmeliaWebViewClient != null)
			{
				_selmeliaWebViewClient.Dispose();
				_selmeliaWebViewClient = null;
			}

			binding = null;
		}
	}
}
