/*
 * Builds the account-creation screen and wires its three text inputs and create button to the view
 * model through MvvmCross bindings. OnCreateView records and clears the host container, then hands
 * off to SetFragment_SignUp. That method inflates the layout, looks up the widgets, hooks the
 * back-to-login link to navigation, and applies the bindings. OnDestroyView releases every widget
 * reference that SetFragment_SignUp assigned.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using selmelia.Core;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Infrastructure;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using EventArgs = System.EventArgs;

namespace selmelia.Droid.Fragments
{
   [FragmentPresentation]
   public class SignUp_Fragment : BaseFragment<SignUp_ViewModel>
   {
      ViewGroup container;
      View view;
      private TextView backLogin;
      private EditText editText_mail_new, editText_pw_new, editText_name_new;
      private AppCompatButton create_Account;

      public SignUp_Fragment() { }
      public SignUp_Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
      {
      }

      public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
      {
         // Asks Android to keep this fragment instance across configuration changes such as
         // rotation.
         RetainInstance = true;
         this.container = container;
         // The base call runs for its setup side effects; the view it returns is not used.
         base.OnCreateView(inflater, container, savedInstanceState);
         this.container.RemoveAllViewsInLayout();

          return SetFragment_SignUp();
      }
      public View SetFragment_SignUp()
      {
         // Relies on container having been stored by OnCreateView, so this method must not run
         // before it.
         container.RemoveAllViewsInLayout();
         // Inflated with no parent; the returned view is attached by the framework after
         // OnCreateView returns it.
         view = this.BindingInflate(Resource.Layout.fragment_signup, null);

         editText_mail_new = view.FindViewById<EditText>(Resource.Id.new_mail);
         editText_pw_new = view.FindViewById<EditText>(Resource.Id.new_pw);
         editText_name_new = view.FindViewById<EditText>(Resource.Id.new_name);
         backLogin = view.FindViewById<TextView>(Resource.Id.back_login);
         create_Account = view.FindViewById<AppCompatButton>(Resource.Id.create_account);

         // The back link navigates through a plain click handler rather than a binding.
         backLogin.Click += BackLogin_Click;

         var set = this.CreateBindingSet<SignUp_Fragment, SignUp_ViewModel>();

         // Each EditText's Text is bound to the matching view-model property: mail, password and
         // name.
         set.Bind(editText_mail_new).For(x => x.Text).To(x => x.Mail);
         set.Bind(editText_pw_new).For(x => x.Text).To(x => x.Pw);
         set.Bind(editText_name_new).For(x => x.Text).To(x => x.Name);

         // With no For target, the button's default click binding is used, so a tap runs
         // ClickSignUpCommand.
         set.Bind(create_Account).To(x => x.ClickSignUpCommand);

         // None of the bindings above take effect until Apply is called.
         set.Apply();

         return view;
      }


      void BackLogin_Click(object sender, EventArgs e)
      {
         App.NavigationService.Navigate<LoginViewModel>();
      }

      public override void OnDestroyView()
      {
         base.OnDestroyView();
         // Every field set in SetFragment_SignUp is disposed here, so any new field needs the same
         // handling.
         view.Dispose();
         view = null;
         backLogin.Dispose();
         backLogin = null;
         editText_mail_new.Dispose();
         editText_mail_new = null;
         editText_pw_new.Dispose();
         editText_pw_new = null;
         editText_name_new.Dispose();
         editText_name_new = null;
         create_Account.Dispose();
         create_Account = null;
      }
   }
}
