/*
 * A WebView whose BindableUrl setter loads the assigned address with an authorization header built
 * from ApiToken, so ApiToken has to be set before BindableUrl.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Webkit;

namespace selmelia.Droid.Helpers
{
	public class BindableWebView: WebView
	{
		private string _bindableUrl;
		private string _apiToken;
		private Dictionary<string, string> extraHeaders;

		public BindableWebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			
		}

		public BindableWebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
			
		public string ApiToken
		{
			get {
				return _apiToken;
			}
			set {
				_apiToken = value;
			}
		}
		

		public string BindableUrl
		{
			get
			{
				return _bindableUrl;
			}
			set
			{
				// Null or empty values are ignored, and the previous URL and page stay in place.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}

				// A fresh header dictionary is built on each assignment, so a changed token is
				// used on the next URL set.
				extraHeaders = new Dictionary<string, string>();
				string auth = "bearer " + ApiToken;
				extraHeaders.Add("authorization", auth);

				_bindableUrl = value;
				LoadUrl(_bindableUrl, extraHeaders);
			}
		}
	}
}
