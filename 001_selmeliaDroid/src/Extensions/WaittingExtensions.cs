/*
 * Provides progress dialogs tied to an activity. Waiting builds a dialog that cannot be cancelled
 * in its constructor and is driven by its Model: assigning a new model sets the message from the
 * model's Text, shows the dialog and follows later Text changes through a weak subscription, while
 * assigning null hides it. WaitingJustText shows a fixed indicator title and is shown or hidden
 * only through Hidden, which posts each change to the UI thread. Activity.Waiting() is a shorthand
 * that creates a Waiting.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using selmelia.Core.Model;
using selmelia.Core.Services;
using Java.Lang;
using MvvmCross.WeakSubscription;
using Exception = System.Exception;

namespace selmelia.Droid.Extensions
{
    public static class WaitingExtension
    {
        /// <summary>
        /// Creates a new dialog on each call; nothing is cached on the activity.
        /// </summary>
        public static Waiting Waiting(this Activity self)
        {
            return  new Waiting(self);
        }
    }

    public class Waiting
    {

        #region variables
        private WaitingModel _model;
        private IDisposable _textChangedDisposable;
        private AlertDialog.Builder _dialogBuilder;
        private AlertDialog _dialog;
        private readonly Activity _activity;
        #endregion

        #region Construct
        public Waiting(Activity activity)
        {
            // With a null activity nothing is built, so later use of Model or Hidden throws on the
            // null dialog.
            if (activity == null) return;
            _activity = activity;
            SetProgressDialog(activity);
        }
        public void SetProgressDialog(Activity activity)
        {
            _dialogBuilder = new AlertDialog.Builder(activity, Android.Resource.Style.ThemeHolo);
            var inflater = Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            var dialogView = inflater?.Inflate(Resource.Layout.progress_dialog, null);
            // If inflation yields no view, Create is never reached and _dialog stays null.
            if (dialogView == null) return;
            _dialogBuilder.SetView(dialogView);

            _dialogBuilder.SetCancelable(false);
            _dialog = _dialogBuilder.Create();
            _dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.waitingdialogbackground);

            var window = _dialog.Window;
            window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            window.SetGravity(GravityFlags.Center);
        }
        #endregion

        #region Properties 
        public WaitingModel Model
        {
            get=> this._model;
            set
            {
                // Assigning the same model again, or null when it is already null, does nothing;
                // Bind runs only on a change.
                if (Equals(this._model, value)) return;
                _model = value;
                Bind();
            }
        }

       

        public bool Hidden
        {
            // True when the dialog is not on screen.
            get => !_dialog.IsShowing;
            set
            {
                if (!value)
                {
                    // Show runs on the caller's thread, unlike in WaitingJustText, so a model
                    // should be assigned from the UI thread.
                    _dialog.Show();
                }
                else
                {
                    // Cancel runs right away on the caller's thread, so it may take effect before
                    // the posted Dismiss runs.
                    _activity.RunOnUiThread(()=> {_dialog.Dismiss(); });
                    _dialog.Cancel();
                }
            }
        }
        #endregion

        #region Private methods
        private void Bind()
        {
            if (Model == null)
            {
               Hidden = true;
               return;
            }
            // The message is set before the dialog is shown, so it never appears with stale text.
            UpdateText();

            Hidden = false;
            
            // Later Text changes on the model call OnModelTextChanged, which refreshes the
            // message.
            _textChangedDisposable = Model.WeakSubscribe(()=>Model.Text,OnModelTextChanged);

        }
        private void UpdateText()
        {
           
            // A null model or a null Text becomes an empty message.
            _dialog.SetMessage(Model?.Text ?? string.Empty);
        }

        private void OnModelTextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
           UpdateText();
        }
       
        #endregion



    }

    public class WaitingJustText
    {
        public Android.App.AlertDialog.Builder dialogBuilder;
        public Android.App.AlertDialog dialog;
        private Activity _activity;

        public WaitingJustText(Activity activity)
        {
            this._activity = activity;
           SetProgressDialog(activity);
        }
        public void SetProgressDialog(Activity activity)
        {
            // Uses the stored _activity rather than the parameter; the two are the same when this
            // is called from the constructor.
            dialogBuilder = new Android.App.AlertDialog.Builder(_activity,Android.Resource.Style.ThemeHolo);


            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            // Without an inflater the dialog is still created, only with no custom view or title.
            if (inflater != null)
            {
                var dialogView = inflater.Inflate(Resource.Layout.progresswith_text_dialog, null);

                // The title is set once here, and nothing in this class changes it later.
                dialogView.FindViewById<TextView>(Resource.Id.warningCmdTxt).Text = selmelia.Core.Resources.Strings.IndicatorTitle;
                dialogBuilder.SetView(dialogView);
            }

            dialogBuilder.SetCancelable(false);
            dialog = dialogBuilder.Create();
            dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.waitingdialogbackground);

            Window window = dialog.Window;
            window.SetLayout(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            window.SetGravity(GravityFlags.Center);
        }

        public bool Hidden
        {
            get => !dialog.IsShowing;
            set
            {
                if (!value)
                {
                    // Both Show and Dismiss are posted to the UI thread, so Hidden can be set from
                    // any thread, but the getter may not reflect the change until the post runs.
                    _activity.RunOnUiThread(()=> { dialog.Show();});
                  
                }
                else
                {
                    _activity.RunOnUiThread(() => {dialog.Dismiss();});
                 
                }
            }

            
        }



    }


}
