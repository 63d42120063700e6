/*
 * Builds the warning settings screen. OnCreateView clears the host container and inflates a bound
 * layout. It then looks up each text view, switch and sound bar, fills the fixed labels from the
 * shared Strings resources, and binds the rest to SettingsWarningViewModel. The four switches
 * follow the view model's sound, vibrate, visual and push flags. The two sound-name texts show the
 * chosen in-app and notification sounds, and tapping either sound bar runs the matching selection
 * command. OnDestroyView then disposes and clears every view reference that OnCreateView set, so
 * the two must run in that order.
 */
using System;
using System.Linq.Expressions;

using Android.Views;

using AndroidX.RecyclerView.Widget;

using BindingNames = selmelia.Droid.Bindings.BindingNames;

using Strings = selmelia.Core.Resources.Strings;

using selmelia.Droid.Adapter;
using selmelia.Droid.Infrastructure;

using Android.OS;

using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.AppCompat.Widget;

using SwitchCompat = AndroidX.AppCompat.Widget.SwitchCompat;

using selmelia.Core.ViewModels.Settings;


namespace selmelia.Droid.Fragments.Settings
{

	/// <summary>
	/// Shown in the main screen's bottom sheet, like the other settings screens.
	/// </summary>
	[FragmentPresentation]
	public class SettingsWarningFragment : BaseFragment<SettingsWarningViewModel>
	{

		#region - Members

		/// <summary>
		/// Host container handed in by the framework, kept from the last OnCreateView call.
		/// </summary>
		private ViewGroup _container;
		/// <summary>
		/// Root of the inflated layout; every other view field below is looked up under it.
		/// </summary>
		private View _main;

		private TextView _warningHeading;
		private TextView _warningSubHeading;
		private TextView _warningSound;
		private TextView _warningVibrate;
		private TextView _warningVisual;
		private TextView _warningPush;

		private SwitchCompat _switchSound;
		private SwitchCompat _switchVibrate;
		private SwitchCompat _switchVisual;
		private SwitchCompat _switchPush;

		/// <summary>
		/// Each description label gets fixed text in OnCreateView, while its paired text view is
		/// filled only through binding with the current sound name.
		/// </summary>
		private TextView _descriptionInAppSound;
		private TextView _textInAppSound;

		private TextView _descriptionNotificationSound;
		private TextView _textNotificationSound;

		private TextView _chooseSoundSubHeading;
		private View _chooseSoundSettingsBar;
		private View _chooseNotificationSoundSettingsBar;

		#endregion


		#region - Constructor

		/// <summary>
		/// Android re-creates fragments through a public parameterless constructor, so this one has
		/// to stay.
		/// </summary>
		public SettingsWarningFragment()
		{
		}


		/// <summary>
		/// Used by the Xamarin.Android runtime to wrap an existing Java instance when one is handed
		/// back to managed code.
		/// </summary>
		public SettingsWarningFragment(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		#endregion


		#region - Methods

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_container = container;
			// Clears whatever views the container still holds without requesting a layout pass, so
			// the view returned below is the only one shown in it.
			_container.RemoveAllViewsInLayout();

			// The base result is ignored; this fragment returns its own bound layout instead.
			base.OnCreateView(inflater, container, savedInstanceState);

			// Inflated with a null root, so the layout is not attached here; the framework adds
			// the returned view to the container.
			_main = this.BindingInflate(Resource.Layout.fragment_warning_settings, null);

			_warningHeading = _main.FindViewById<TextView>(Resource.Id.warning_heading);
			_warningHeading.Text = Strings.SettingsWarningHeading;

			_warningSubHeading = _main.FindViewById<TextView>(Resource.Id.warning_subheading);
			_warningSubHeading.Text = Strings.SettingsWarningSubHeading;

			_warningSound = _main.FindViewById<TextView>(Resource.Id.manage_sound);
			_warningSound.Text = Strings.SettingsWarningSound;

			_warningVibrate = _main.FindViewById<TextView>(Resource.Id.manage_vibrate);
			_warningVibrate.Text = Strings.SettingsWarningVibrate;

			_warningVisual = _main.FindViewById<TextView>(Resource.Id.manage_visual);
			_warningVisual.Text = Strings.SettingsWarningVisual;

			_warningPush = _main.FindViewById<TextView>(Resource.Id.manage_push);
			_warningPush.Text = Strings.SettingsWarningPush;


			// Heading above the two sound choice bars.
			_chooseSoundSubHeading = _main.FindViewById<TextView>(Resource.Id.notification_heading);
			_chooseSoundSubHeading.Text = Strings.SettingsWarningSoundTitle;


			_descriptionInAppSound = _main.FindViewById<TextView>(Resource.Id.choose_sound_description);
			_descriptionInAppSound.Text = Strings.SettingsWarningInAppSoundTitle;

			_textInAppSound = _main.FindViewById<TextView>(Resource.Id.choose_sound_text);


			_descriptionNotificationSound = _main.FindViewById<TextView>(Resource.Id.choose_notification_sound_description);
			_descriptionNotificationSound.Text = Strings.SettingsWarningNotificationSoundTitle;

			_textNotificationSound = _main.FindViewById<TextView>(Resource.Id.choose_notification_sound_text);


			_switchSound = _main.FindViewById<SwitchCompat>(Resource.Id.switch_warning_sound);
			_switchVibrate = _main.FindViewById<SwitchCompat>(Resource.Id.switch_warning_vibrate);
			_switchVisual = _main.FindViewById<SwitchCompat>(Resource.Id.switch_warning_visual);
			_switchPush = _main.FindViewById<SwitchCompat>(Resource.Id.switch_warning_push);


			_chooseSoundSettingsBar = _main.FindViewById<View>(Resource.Id.choose_sound_frame);
			_chooseNotificationSoundSettingsBar = _main.FindViewById<View>(Resource.Id.choose_notification_sound_frame);


			// Bind calls only collect descriptions in the set, and none take effect until Apply,
			// so every Bind must come before it.
			var set = this.CreateBindingSet<SettingsWarningFragment, SettingsWarningViewModel>();

			// Each switch's Checked state is tied to its own boolean on the view model.
			set.Bind(_switchSound).For(x => x.Checked).To(x => x.SwitchSound);
			set.Bind(_switchVibrate).For(x => x.Checked).To(x => x.SwitchVibrate);
			set.Bind(_switchVisual).For(x => x.Checked).To(x => x.SwitchVisual);
			set.Bind(_switchPush).For(x => x.Checked).To(x => x.SwitchPush);

			// These two text views get no text in code; their only content is the sound name
			// coming from the view model.
			set.Bind(_textNotificationSound).To(vm => vm.NotificationSoundName);
			set.Bind(_textInAppSound).To(vm => vm.InAppSoundName);

			// The click binding is on the whole bar, so a tap anywhere on it runs the command, not
			// just a tap on its text.
			set.Bind(_chooseSoundSettingsBar).For(BindingNames.Click).To(vm => vm.SelectInAppSoundCommand);
			set.Bind(_chooseNotificationSoundSettingsBar).For(BindingNames.Click).To(vm => vm.SelectNotificationSoundCommand);

			set.Apply();

			return _main;
		}

		public override void OnDestroyView()
		{
			// Base teardown runs first, then each view wrapper is disposed and nulled so no Java
			// view is held after the view is gone; the next OnCreateView assigns them again.
			base.OnDestroyView();

			// Fields are used without null checks, so this relies on OnCreateView having set every
			// one of them.
			_main.Dispose();
			_main = null;

			_warningHeading.Dispose();
			_warningHeading = null;

			_warningSubHeading.Dispose();
			_warningSubHeading = null;


			_warningSound.Dispose();
			_warningSound = null;


			_warningVibrate.Dispose();
			_warningVibrate = null;


			_warningVisual.Dispose();
			_warningVisual = null;


			_warningPush.Dispose();
			_warningPush = null;


			_switchSound.Dispose();
			_switchSound = null;


			_switchVibrate.Dispose();
			_switchVibrate = null;


			_switchVisual.Dispose();
			_switchVisual = null;


			_switchPush.Dispose();
			_switchPush = null;


			_descriptionInAppSound.Dispose();
			_descriptionInAppSound = null;

			_textInAppSound.Dispose();
			_textInAppSound = null;


			_descriptionNotificationSound.Dispose();
			_descriptionNotificationSound = null;

			_textNotificationSound.Dispose();
			_textNotificationSound = null;


			_chooseSoundSettingsBar.Dispose();
			_chooseSoundSettingsBar = null;

			_chooseNotificationSoundSettingsBar.Dispose();
			_chooseNotificationSoundSettingsBar = null;

		}

		#endregion

	}
}
