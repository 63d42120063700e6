/*
 * Shows the privacy and terms text in a WebView loaded from a local HTML asset, under a heading
 * and a subheading that both show the same string. OnCreateView builds the view and restores a
 * scroll offset from saved state. OnDestroyView disposes each view wrapper the fragment kept and
 * clears the fields.
 */
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using selmelia.Core.Resources;
using selmelia.Droid.Infrastructure;
using selmelia.Core.ViewModels.Settings;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Settings
{
    [FragmentPresentation]
    public class SettingsPrivacyTermsFragment : BaseFragment<TermsWebViewViewModel>
    {
        ViewGroup _container;
        View _main;
        ScrollView _srcollPrivacy;
        TextView _heading;
        TextView _subHeading;
        WebView _privacyAgbWebView;

        public SettingsPrivacyTermsFragment()
        {
        }

        public SettingsPrivacyTermsFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The container is stored in a field and then cleared of its current children, so this
            // screen replaces the previous one.
            _container = container;

            _container.RemoveAllViewsInLayout();

            _main = this.BindingInflate(Resource.Layout.fragment_settings_privacyterms, null);

            _srcollPrivacy = _main.FindViewById<ScrollView>(Resource.Id.scroll_privacy_agb);

            _heading = _main.FindViewById<TextView>(Resource.Id.privacy_terms_heading);
            _heading.Text = Strings.SettingsPrivacyTerms;
            _subHeading = _main.FindViewById<TextView>(Resource.Id.privacy_terms_subheading);
            _subHeading.Text = Strings.SettingsPrivacyTerms;

            _privacyAgbWebView = _main.FindViewById<WebView>(Resource.Id.privacyAgbWebView);

            // The transparent background lets the layout behind the WebView show through.
            // JavaScript and DOM storage are then enabled for the local page.
            _privacyAgbWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);
            _privacyAgbWebView.Settings.JavaScriptEnabled = true;
            _privacyAgbWebView.Settings.DomStorageEnabled = true;
            _privacyAgbWebView.LoadUrl("file:///android_asset/webViewTerms.html");

            // Reads an x,y pair saved under this key, if there is one. With no saved state or no
            // entry, the scroll view keeps its start position; for example, {0, 600} scrolls 600
            // pixels down.
            int[] position = savedInstanceState?.GetIntArray("scrollPrivacyAgbWebViewSettingsPosition");

            if (position != null)
            {
                _srcollPrivacy.ScrollTo(position[0], position[1]);
            }

            return _main;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // This runs after base.OnDestroyView. Disposing the managed wrappers and nulling the
            // fields stops this fragment from keeping the destroyed views alive until the next
            // OnCreateView.
            _main.Dispose();
            _main = null;

            _srcollPrivacy.Dispose();
            _srcollPrivacy = null;

            _heading.Dispose();
            _heading = null;

            _subHeading.Dispose();
            _subHeading = null;

            _privacyAgbWebView.Dispose();
            _privacyAgbWebView = null;
        }
    }
}
