/*
 * Shows a modal progress dialog that cannot be cancelled around an AsyncTask run: OnPreExecute
 * builds and shows the dialog, DoInBackground does no work and returns null, and OnPostExecute
 * then dismisses it. The dialog uses a centered wrap-content window with a custom background.
 */
using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using selmelia.Core.ViewModels;
using selmelia.Core.Model;
using Android.Widget;
using MvvmCross;
using MvvmCross.WeakSubscription;
using selmelia.Core.Services;

namespace selmelia.Droid.Extensions
{

    public class WaitingAsync: AsyncTask{
            public Android.App.AlertDialog.Builder dialogBuilder;
            public Android.App.AlertDialog dialog;
            private Activity _activity;
        public WaitingAsync(Activity activity)
        {
            this._activity = activity;
        }

        protected override void OnPreExecute()
        {
            
            SetProgressDialog(_activity);
            
            
        }

        /// <summary>
        /// Returns at once, so the dialog is dismissed almost as soon as it is shown.
        /// </summary>
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
        {
            return null;

        }

            protected override void OnPostExecute(Java.Lang.Object result)
        {

            // Relies on SetProgressDialog having run in OnPreExecute; dialog is null before that.
            dialog.Dismiss();
        }

            public void SetProgressDialog(Activity activity)
            {

                // Built from the activity rather than the application context, since a dialog
                // needs an activity window to show in.
                dialogBuilder = new Android.App.AlertDialog.Builder(activity, Android.Resource.Style.ThemeHolo);
                
                
                LayoutInflater inflater =Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;

                var dialogView = inflater.Inflate(Resource.Layout.progress_dialog, null);
                dialogBuilder.SetView(dialogView);

                // Because it cannot be cancelled, back presses and outside taps do not close it;
                // only Dismiss does.
                dialogBuilder.SetCancelable(false);
                dialog = dialogBuilder.Create();
                dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.waitingdialogbackground);

                Window window = dialog.Window;
                window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                window.SetGravity(GravityFlags.Center);

                dialog.Show();
            }

        }




    }
