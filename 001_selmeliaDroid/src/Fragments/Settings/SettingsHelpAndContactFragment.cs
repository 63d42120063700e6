/*
 * Shows the help and contact settings page. OnCreateView fills fixed texts from the shared string
 * resources, makes the phone number tappable through a click handler and binds the mail entry's
 * click to the view model's UserSendSupportMailCommand. Tapping the phone number first checks that
 * some app handles a dial intent, shows a toast through the alert service when none does, and
 * otherwise opens the dialer with the displayed number. OnDestroyView disposes and nulls the
 * looked-up views.
 */
namespace selmelia.Droid.Fragments.Settings
{
	using System;
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using Android.Net;
	using Android.Runtime;
	using selmelia.Core.Alerts.Contracts;
	using MvvmCross;
	using MvvmCross.Binding.BindingContext;
	using MvvmCross.Droid.Support.V4;
	using selmelia.Core.ViewModels.Settings;
	using selmelia.Droid.Bindings;
	using selmelia.Droid.Infrastructure;
	using MvvmCross.Platforms.Android.Binding.BindingContext;

	[FragmentPresentation]
	public class SettingsHelpAndContactFragment : BaseFragment<HelpAndContactViewModel>, View.IOnTouchListener
	{
		private ViewGroup _container;
		private View _main;

		private TextView _heading;
		private TextView _subHeading;

		private TextView _helpPhoneDescription;
		private TextView _helpPhoneValue;

		private TextView _helpMailDescription;
		private TextView _helpMailValue;


		public SettingsHelpAndContactFragment()
		{
		}


		public SettingsHelpAndContactFragment(IntPtr javaReference, JniHandleOwnership transfer)
			  : base(javaReference, transfer)
		{
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			_container = container;
			// Removes leftover views from the container before inflating; a null container would
			// throw.
			_container.RemoveAllViewsInLayout();

			_main = this.BindingInflate(Resource.Layout.Fragment_Settings_HelpAndContact, null);
			_heading = _main.FindViewById<TextView>(Resource.Id.settings_help_and_contact_heading);
			_heading.Text = Core.Resources.Strings.SettingsHelpAndContactHeading;
			_subHeading = _main.FindViewById<TextView>(Resource.Id.help_sub_heading);
			_subHeading.Text = Core.Resources.Strings.SettingsHelpAndContactText;
			_helpPhoneDescription = _main.FindViewById<TextView>(Resource.Id.help_phone_description);
			_helpPhoneDescription.Text = Core.Resources.Strings.SettingsHelpAndContactPhoneDescription;
			_helpPhoneValue = _main.FindViewById<TextView>(Resource.Id.help_phone_value);
			_helpPhoneValue.Text = Core.Resources.Strings.SettingsHelpAndContactCallNumber;
			// The dialed number is read from this label's text, so the string shown here is what
			// reaches the dialer.
			_helpPhoneValue.Click += HelpViewOnPhoneClicked;
			_helpMailDescription = _main.FindViewById<TextView>(Resource.Id.help_email_description);
			_helpMailDescription.Text = Core.Resources.Strings.SettingsHelpAndContactMailDescription;
			_helpMailValue = _main.FindViewById<TextView>(Resource.Id.help_email_value);
			_helpMailValue.Text = Core.Resources.Strings.SettingsHelpAndContactWriteMail;

			var bindingSet = this.CreateBindingSet<SettingsHelpAndContactFragment, HelpAndContactViewModel>();
			// The mail entry uses a command binding rather than a click handler, so its action
			// runs in the view model.
			bindingSet.Bind(_helpMailValue)
						.For(BindingNames.Click)
						.To(vm => vm.UserSendSupportMailCommand);

			bindingSet.Apply();

			return _main;
		}

		private void HelpViewOnPhoneClicked(object sender, EventArgs e)
		{
			if (!IsCallingSupported(this.Context))
			{
				// The alert service is resolved from the MvvmCross IoC container at the moment of
				// the tap.
				Mvx.IoCProvider.Resolve<IAlertService>().ShowToast(Core.Resources.Strings.NoPhoneOnDevice);
			}
			else 
			{
				// Prefixing tel: turns the shown text into a dial URI, e.g. text 0123 gives
				// tel:0123.
				var uri = "tel:" + _helpPhoneValue.Text;
				// ActionDial opens the dialer with the number filled in but does not place the
				// call.
				Intent newIntent = new Intent(Intent.ActionDial);
				newIntent.SetData(Android.Net.Uri.Parse(uri));
				StartActivity(newIntent);
			}

		}

		/// <summary>
		/// Asks the package manager which activities accept a plain dial intent; an empty result
		/// means no dialer is present, so false is returned.
		/// </summary>
		private static bool IsCallingSupported(Context context)
		{
			bool supported = true;
			if (context.PackageManager.QueryIntentActivities(new Intent(Intent.ActionDial), 0).Count <= 0)
			{
				supported = false;
			}
			return supported;
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			// Returning false leaves the touch unconsumed, so it passes on to other handlers.
			return false;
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

			_helpPhoneDescription.Dispose();
			_helpPhoneDescription = null;

			_helpPhoneValue.Dispose();
			_helpPhoneValue = null;

			_helpMailDescription.Dispose();
			_helpMailDescription = null;

			_helpMailValue.Dispose();
			_helpMailValue = null;
		}

	}
}
