/*
 * Builds the login screen from the Fragment_Login layout and binds its mail and password fields,
 * login button, skip link and waiting indicator to LoginViewModel. OnCreateView clears the host
 * container and hands off to SetFragment_Login, which fills the view fields that OnDestroyView
 * later disposes, so teardown depends on that setup having run. The links shown depend on the top
 * activity: under MainView a back link is shown and the skip link hidden. PresentationAttribute
 * uses the same top-activity check, plus ShouldPresentModal, to choose how the view model is
 * presented.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Activities;
using selmelia.Droid.Bindings;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using Google.Android.Material.BottomNavigation;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using System;
using System.Linq.Expressions;
using static Android.Views.View;
using static selmelia.Core.ViewModels.Settings.LoginViewModel;

namespace selmelia.Droid.Fragments
{
    /// <summary> Represents login fragment as a part of layout. </summary>
    [LoginContentPresentation]
    public class LoginFragment : BaseFragment<LoginViewModel>, IMvxOverridePresentationAttribute
    {
        #region Fields

        private ViewGroup _container;
        private View _view;
        private AppCompatEditText _editTextMail;
        private AppCompatEditText _editTextPw;
        private AppCompatButton _loginButton;
        private TextView _skip;
        private TextView _back;
        /// <summary>
        /// Set in SetFragment_Login: false under MainView, true under any other top activity.
        /// </summary>
        private bool _isInLoginContentActivity;
        private Waiting _waiting;

        #endregion



        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="LoginFragment"/> class. </summary>
        public LoginFragment() : base()
        {
        }

        public LoginFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #endregion



        #region Implementations

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Keeps this fragment instance across configuration changes such as rotation, so its
            // fields and bindings belong to one long-lived object.
            RetainInstance = true;

            _container = container;
            // The view returned by the base call is not used; the view handed back to Android
            // comes from SetFragment_Login.
            base.OnCreateView(inflater, container, savedInstanceState);

            _container.RemoveAllViewsInLayout();

            return SetFragment_Login();
        }

        public View SetFragment_Login()
        {
            _container.RemoveAllViewsInLayout();

            _waiting = TopActivity.Waiting();

            // Inflated with a null parent so it is not attached here; Android attaches the
            // returned view to the container itself.
            _view = this.BindingInflate(Resource.Layout.Fragment_Login, null);

            _editTextMail = _view.FindViewById<AppCompatEditText>(Resource.Id.Login_Mail_EditText);
            _editTextMail.Hint = Strings.Mail;
            _editTextMail.ClearFocus();

            _editTextPw = _view.FindViewById<AppCompatEditText>(Resource.Id.Login_Password_EditText);
            _editTextPw.Hint = Strings.Password;
            _editTextPw.ClearFocus();

            _loginButton = _view.FindViewById<AppCompatButton>(Resource.Id.LoginButton);
            _loginButton.Text = Strings.Login;

            _skip = _view.FindViewById<TextView>(Resource.Id.Skip);
            _skip.Text = Strings.LoginSkip;
            _skip.PaintFlags = PaintFlags.UnderlineText;

            _back = _view.FindViewById<TextView>(Resource.Id.Back);
            _back.Text = Strings.Back;
            _back.PaintFlags = PaintFlags.UnderlineText;

            // Exact type comparison, so a subclass of MainView falls into the else branch and is
            // treated like the login content activity.
            if (TopActivity.GetType() == typeof(MainView))
            {
                // Switch icon elements off/on as this Fragment will be shown in other views and is not ment to be shown always as the same.
                _back.Visibility = ViewStates.Visible;
                // Only subscribed in the MainView case; elsewhere the back link is hidden and has
                // no handler.
                _back.Click += Back_Click;

                _skip.Visibility = ViewStates.Gone;

                _isInLoginContentActivity = false;
            }
            else
            {
                // The skip link keeps its layout visibility in this branch, so skipping is offered
                // only outside MainView.
                _back.Visibility = ViewStates.Gone;

                _isInLoginContentActivity = true;
            }

            MvxFluentBindingDescriptionSet<LoginFragment, LoginViewModel> set = this.CreateBindingSet<LoginFragment, LoginViewModel>();
            set.Bind(_editTextMail).For(x => x.Text).To(x => x.Mail);
            // Binding Error shows the view model's validation message directly on the field;
            // presumably a null or empty text clears it.
            set.Bind(_editTextMail).For(x => x.Error).To(x => x.MailErrorText);
            set.Bind(_editTextPw).For(x => x.Text).To(x => x.Pw);
            set.Bind(_editTextPw).For(x => x.Error).To(x => x.PasswordErrorText);
            set.Bind(_loginButton).To(x => x.LoginCommand);
            // TextView has no command binding of its own, so the click event is bound by name.
            set.Bind(_skip).For(BindingNames.Click).To(x => x.ClickSkipCommand);
            set.Bind(_waiting).To(vm => vm.WaitingModel);
            // Nothing is bound until Apply runs.
            set.Apply();

            return _view;
        }

        private void Back_Click(object sender, EventArgs e)
        {
            // Navigates back first, then restores the bottom navigation bar with id navigation in
            // the top activity, re-enabling it and making it visible.
            TopActivity.OnBackPressed();

            BottomNavigationView navigationButtonPlaceholder = TopActivity.FindViewById<BottomNavigationView>(Resource.Id.navigation);
            if (navigationButtonPlaceholder.Enabled == false)
            {
                navigationButtonPlaceholder.Enabled = true;
            }

            if (navigationButtonPlaceholder.Visibility != ViewStates.Visible)
            {
                navigationButtonPlaceholder.Visibility = ViewStates.Visible;
            }

        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // The waiting indicator is hidden before disposal.
            _waiting.Hidden = true;
            _waiting.DisposeIfDisposable();
            _waiting = null;
            // Each view is disposed and its field nulled. _container is not cleared, because it
            // belongs to the host layout.
            _view.Dispose();
            _view = null;
            _editTextMail.Dispose();
            _editTextMail = null;
            _editTextPw.Dispose();
            _editTextPw = null;
            _loginButton.Dispose();
            _loginButton = null;
            _skip.Dispose();
            _skip = null;
            _back.Dispose();
            _back = null;
        }

        #endregion



        #region PresentationAttr

        /// <summary> MvxOverridePresentation Implementation. Custom logic for Presentation behaviour of this view model only. Other use MvxViewPresentationAttribute defined in Application. </summary>
        /// <param name="request">Request object containing viewModel type.</param>
        /// <returns>LoginContentPresentation, DialogPresentationMainViewModel or FragmentPresentationAttribute</returns>
        public MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
        {
            // Checked first, so inside LoginContentActivity the login content presentation is used
            // whatever ShouldPresentModal says.
            if (TopActivity.GetType() == typeof(LoginContentActivity))
            {
                return new LoginContentPresentation();
            }

            // Outside LoginContentActivity, a modal request shows the view model as a dialog;
            // otherwise it falls through to an ordinary fragment presentation.
            if (ShouldPresentModal)
            {
                return new DialogPresentationMainViewModel();
            }

            return new FragmentPresentationAttribute();
        }
        #endregion
    }
}
