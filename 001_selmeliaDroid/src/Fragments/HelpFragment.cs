/*
 * Shows a full-screen, title-less dialog whose WebView displays a bundled HTML help page.
 * OnCreateDialog applies the style, and OnCreateView inflates the bound layout and hands it to
 * GetPortraitView. GetPortraitView sets up the WebView and close button, then binds the view
 * model's HelpUrl to Url. Url's setter builds the asset path and loads it, so it needs _webView to
 * exist already, which is why the binding is applied only after that lookup.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using selmelia.Core.ViewModels;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments
{
    [HelpViewDialogPresentation]
    public class HelpFragment : BaseDialogFragment<HelpAppViewModel>
    {
        private View _main;
        private AppCompatButton _closeButton;
        private WebView _webView;
        private Orientation _orientation;
        private string _url;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The no-title style with the full-screen theme must be set before the dialog is
            // created.
            int style = (int)DialogFragmentStyle.NoTitle;
            int theme = Resource.Style.FullscreenDialogTheme;
            this.SetStyle(style, theme);
            return base.OnCreateDialog(savedInstanceState);
        }

        private void GetOrientation()
        {
            Configuration config = Resources.Configuration;
            _orientation = config.Orientation;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            GetOrientation();
            _main = this.BindingInflate(Resource.Layout.help_view, null);
            return GetPortraitView();
        }

        private View GetPortraitView()
        {
            _webView = _main.FindViewById<WebView>(Resource.Id.webMainview);
            _closeButton = _main.FindViewById<AppCompatButton>(Resource.Id.closeButton);
            _closeButton.Click += CloseButtonOnClick;
            // A zero alpha makes the WebView background transparent, so the dialog layout shows
            // behind and around the page.
            _webView.SetBackgroundColor(Color.ParseColor("#00000000"));
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;

            var set = this.CreateBindingSet<HelpFragment, HelpAppViewModel>();
            set.Bind(this)
                .For(x => x.Url)
                .To(x => x.HelpUrl);
            set.Apply();
            
            return _main;
        }

        public string Url {
            get => _url; 
            set
            {
                _url = "file:///android_asset/help/" + value + "viewhelp" + Core.Resources.Strings.HelpUrl + ".html";
                _webView.LoadUrl(_url);
            }
        }
     
        public HelpFragment()
        {
        }

        private void CloseButtonOnClick(object sender, System.EventArgs e)
        {
            // Only dismisses the dialog; nothing is sent back to the view model.
            Dismiss();
        }
    }
}
