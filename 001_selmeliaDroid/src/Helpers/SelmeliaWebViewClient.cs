/*
 * Web view client that cancels every page load that hits an SSL error. As each page starts
 * loading, it either injects the script from the resolved IJavaScriptService, or, when that script
 * is empty, clears cookies, web storage and the view's cache.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using selmelia.Core.Services;
using MvvmCross;

namespace selmelia.Droid.Helpers
{
    public class SelmeliaWebViewClient : WebViewClient
    {
        public SelmeliaWebViewClient()
        {
        }

        public SelmeliaWebViewClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error)
        {
            base.OnReceivedSslError(view, handler, error);
            // Cancelling after the base call stops the load instead of continuing over the failed
            // connection.
            handler.Cancel();
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);

            // Resolved from the MvvmCross container on every page start, so a change to the
            // service's script applies from the next load.
            var initialJS = Mvx.IoCProvider.Resolve<IJavaScriptService>().InitialJavaScript;

            // An empty script skips injection entirely and clears stored web data instead.
            if (initialJS == string.Empty)
            {
                CookieManager.Instance.RemoveSessionCookie();
                CookieManager.Instance.RemoveAllCookie();
                WebStorage.Instance.DeleteAllData();
                view.ClearCache(true);

                CookieManager.Instance.RemoveSessionCookie();
                CookieManager.Instance.RemoveAllCookie();
                WebStorage.Instance.DeleteAllData();
                view.ClearCache(true);
                return;
            }


            // EvaluateJavascript exists from KitKat on; older versions pass the script to LoadUrl
            // after removing every space.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                view.EvaluateJavascript(initialJS, null);
            }
            else
            {
                var javascript = initialJS.Replace(" ", "");
                view.LoadUrl(javascript.Trim());
            }

        }
    }
}
