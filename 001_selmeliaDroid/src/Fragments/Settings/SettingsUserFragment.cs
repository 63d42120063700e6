/*
 * Shows the user settings screen: name, mail and password fields, a logout button and their
 * labels. OnCreateView inflates the layout, sets the texts from Strings, binds the three edit
 * texts' Text to Name, Email and Password, binds the logout button to LogoutUserCommand, and then
 * fetches the input method manager. Tapping the row around a field moves focus to that field and
 * toggles the soft keyboard. The three click handlers that do this rely on fields set in
 * OnCreateView.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core.Resources;
using selmelia.Droid.Infrastructure;
using selmelia.Core.ViewModels.Settings;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace selmelia.Droid.Fragments.Settings
{
    [FragmentPresentation]
    public class SettingsUserFragment : BaseFragment<UserSettingsViewModel>
    {
        /// <summary>
        /// These views are kept as fields because the click handlers use them after OnCreateView
        /// returns.
        /// </summary>
        AppCompatEditText _usersettingsName;
        AppCompatEditText _usersettingsMail;
        AppCompatEditText _usersettingsPassword;
        AppCompatButton _usersettingsLogout;
        TextView _heading;
        TextView _subHeading;
        TextView _userNameDescription;
        TextView _userMailDescription;
        TextView _userPwDescription;
        View _layoutUser;
        View _layoutMail;
        View _layoutPw;

        /// <summary>
        /// This is obtained in OnCreateView after the bindings are applied, and every row click
        /// handler uses it.
        /// </summary>
        Android.Views.InputMethods.InputMethodManager _keyboard;


        public SettingsUserFragment()
        {
        }

        public SettingsUserFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Removes the container's current children, so this screen replaces an earlier one
            // rather than stacking on it.
            container.RemoveAllViewsInLayout();

            var view = this.BindingInflate(Resource.Layout.fragment_settings_user, null);

            _heading = view.FindViewById<TextView>(Resource.Id.user_heading);
            _heading.Text = Strings.SettingsUserHeading;

            _subHeading = view.FindViewById<TextView>(Resource.Id.user_subheading);
            _subHeading.Text = Strings.SettingsUserSubHeading;

            _usersettingsName = view.FindViewById<AppCompatEditText>(Resource.Id.settingsUserInputName);
            _layoutUser = view.FindViewById<View>(Resource.Id.layoutUser);
            // The whole row is clickable, not just the edit text, so a tap anywhere on it starts
            // editing that field.
            _layoutUser.Click += _layoutUser_Click;
            _userNameDescription = view.FindViewById<TextView>(Resource.Id.user_name_description);
            _userNameDescription.Text = Strings.Name;

            _usersettingsMail = view.FindViewById<AppCompatEditText>(Resource.Id.settingsUserInputMail);
            _layoutMail = view.FindViewById<View>(Resource.Id.layoutMail);
            _layoutMail.Click += _layoutMail_Click;
            _userMailDescription = view.FindViewById<TextView>(Resource.Id.user_mail_description);
            _userMailDescription.Text = Strings.Mail;

            _usersettingsPassword = view.FindViewById<AppCompatEditText>(Resource.Id.settingsUserInputPassword);
            _layoutPw = view.FindViewById<View>(Resource.Id.layoutPw);
            _layoutPw.Click += _layoutPw_Click;
            _userPwDescription = view.FindViewById<TextView>(Resource.Id.user_password_description);
            _userPwDescription.Text = Strings.Password;

            _usersettingsLogout = view.FindViewById<AppCompatButton>(Resource.Id.settingsUserButtonLogout);
            _usersettingsLogout.Text = Strings.SettingsUserLogout;

            var set = this.CreateBindingSet<SettingsUserFragment, UserSettingsViewModel>();
            set.Bind(_usersettingsName).For(x => x.Text).To(vm => vm.Name);
            set.Bind(_usersettingsMail).For(x => x.Text).To(vm => vm.Email);
            set.Bind(_usersettingsPassword).For(x => x.Text).To(vm => vm.Password);
            set.Bind(_usersettingsLogout).To(vm => vm.LogoutUserCommand);

            // None of the bindings above take effect until Apply runs.
            set.Apply();

            _keyboard = (Android.Views.InputMethods.InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService);

            return view;
        }

        /// <summary>
        /// Focuses the password field first so that the keyboard, once shown, types into it.
        /// ToggleSoftInput flips the keyboard's current visibility rather than always showing it.
        /// </summary>
        void _layoutPw_Click(object sender, System.EventArgs e)
        {
            _usersettingsPassword.RequestFocus();
            _keyboard.ToggleSoftInput(0, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        /// <summary>
        /// Same steps as the password row, for the mail field.
        /// </summary>
        void _layoutMail_Click(object sender, System.EventArgs e)
        {
            _usersettingsMail.RequestFocus();
            _keyboard.ToggleSoftInput(0, Android.Views.InputMethods.HideSoftInputFlags.None);
        }

        /// <summary>
        /// Same steps as the password row, for the name field.
        /// </summary>
        void _layoutUser_Click(object sender, System.EventArgs e)
        {
            _usersettingsName.RequestFocus();
            _keyboard.ToggleSoftInput(0, Android.Views.InputMethods.HideSoftInputFlags.None);
        }
    }
}
