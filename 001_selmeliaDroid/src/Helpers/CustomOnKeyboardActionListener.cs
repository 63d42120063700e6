/*
 * Drives an on-screen KeyboardView in place of the system soft keyboard for registered EditText
 * fields. RegisterEditText hooks a field's focus, click and touch events: gaining focus or a click
 * shows the custom keyboard and hides the system one, and losing focus hides the custom keyboard.
 * Touches are handled with the input type briefly set to null, so the system keyboard stays
 * closed. Key presses arrive in OnKey, which acts on whichever EditText has focus. Special codes
 * delete, clear, move the cursor, move focus or hide the keyboard; any other code is inserted as a
 * character at the cursor.
 */
using System;
using Android.App;
using Android.InputMethodServices;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace selmelia.Droid.Helpers
{
    public class CustomOnKeyboardActionListener : Java.Lang.Object, KeyboardView.IOnKeyboardActionListener
    {
        public Activity _activity;
        public KeyboardView _keyboardView;

        public CustomOnKeyboardActionListener(Activity activity, KeyboardView keyboardView)
        {
            _activity = activity;
            _keyboardView = keyboardView;
        }

        public CustomOnKeyboardActionListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The negative codes match the platform Keyboard delete and cancel codes; the 55000-range
        /// codes are app-defined navigation keys.
        /// </summary>
        public static int CodeDelete = -5;
        public static int CodeCancel = -3;
        public static int CodePrev = 55000;
        public static int CodeAllLeft = 55001;
        public static int CodeLeft = 55002;
        public static int CodeRight = 55003;
        public static int CodeAllRight = 55004;
        public static int CodeNext = 55005;
        public static int CodeClear = 55006;

        public void OnKey([GeneratedEnum] Keycode primaryCode, Keycode[] keyCodes)
        {
            View focusCurrent = _activity.Window.CurrentFocus;
            // The check compares exact types, so subclasses of EditText are ignored along with any
            // non-text view.
            if (focusCurrent == null || focusCurrent.GetType() != typeof(EditText)) return;
            var edittext = (EditText)focusCurrent;
            IEditable editable = edittext.EditableText;
            // The cursor position is the insertion point and the base for relative cursor moves.
            int start = edittext.SelectionStart;
            if ((int)primaryCode == CodeCancel)
            {
                HideCustomKeyboard(_keyboardView);
            }
            else if ((int)primaryCode == CodeDelete)
            {
                // Removes the one character before the cursor; at position 0 nothing is removed.
                if (editable != null && start > 0) editable.Delete(start - 1, start);
            }
            else if ((int)primaryCode == CodeClear)
            {
                if (editable != null) editable.Clear();
            }
            else if ((int)primaryCode == CodeLeft)
            {
                // Moves one step left, stopping at 0.
                if (start > 0) edittext.SetSelection(start - 1);
            }
            else if ((int)primaryCode == CodeRight)
            {
                // Moves one step right, stopping at the text length.
                if (start < edittext.Length()) edittext.SetSelection(start + 1);
            }
            else if ((int)primaryCode == CodeAllLeft)
            {
                // Jumps to the start of the text.
                edittext.SetSelection(0);
            }
            else if ((int)primaryCode == CodeAllRight)
            {
                // Jumps to the end of the text.
                edittext.SetSelection(edittext.Length());
            }
            else if ((int)primaryCode == CodePrev)
            {
                // Moves focus to the previous focusable view, if there is one; the focus-change
                // handlers then show or hide the keyboard.
                View focusNew = edittext.FocusSearch(FocusSearchDirection.Backward);
                if (focusNew != null)
                {
                    focusNew.RequestFocus();
                }
            }
            else if ((int)primaryCode == CodeNext)
            {
                // Moves focus to the next focusable view, if there is one.
                View focusNew = edittext.FocusSearch(FocusSearchDirection.Forward);
                if (focusNew != null)
                {
                    focusNew.RequestFocus();
                }
            }
            else // insert character
                editable.Insert(start, Java.Lang.Character.ToString((char)primaryCode));
        }
        /// <summary>
        /// Gone removes the keyboard from the layout, and disabling it stops it from taking input
        /// while hidden.
        /// </summary>
        public void HideCustomKeyboard(KeyboardView keyboardView)
        {
            keyboardView.Visibility = ViewStates.Gone;
            keyboardView.Enabled = false;
        }

        public void ShowCustomKeyboard(View v, KeyboardView keyboardView)
        {
            keyboardView.Visibility = ViewStates.Visible;
            keyboardView.Enabled = true;
            if (v != null)
            {
                // Hides the system soft keyboard attached to the field's window, so the two
                // keyboards are never open together.
                InputMethodManager inputMethodManager = (InputMethodManager)_activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(v.WindowToken, 0);
            }
        }

        /// <summary>
        /// The id is looked up in the activity's current view hierarchy, so the content view must
        /// be set before this is called.
        /// </summary>
        public void RegisterEditText(int resid)
        {

            var edittext = _activity.FindViewById<EditText>(resid);
            edittext.FocusChange += Edittext_FocusChange;
            edittext.Click += Edittext_Click;
            edittext.Touch += Edittext_Touch;
            edittext.InputType = edittext.InputType;
        }

        /// <summary>
        /// Subscribing to Touch makes this handler the field's touch listener, so the field's own
        /// touch processing runs only through the explicit OnTouchEvent call below.
        /// </summary>
        void Edittext_Touch(object sender, View.TouchEventArgs e)
        {
            var edittext = (EditText)sender;
            var inType = edittext.InputType; // Backup the input type
            edittext.InputType = InputTypes.Null; // Disable standard keyboard
            edittext.OnTouchEvent(e.Event); // Let the field handle the touch
            edittext.InputType = inType; // Restore input type
        }

        /// <summary>
        /// A click on a field that already has focus causes no focus change, so the keyboard is
        /// also shown from here.
        /// </summary>
        void Edittext_Click(object sender, EventArgs e)
        {
            ShowCustomKeyboard((View)sender, _keyboardView);
        }

        /// <summary>
        /// Each registered field shares one keyboard view; moving focus between two of them hides
        /// it and then shows it again.
        /// </summary>
        void Edittext_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                ShowCustomKeyboard((View)sender, _keyboardView);
            else
                HideCustomKeyboard(_keyboardView);
        }

        /// <summary>
        /// Only the Visible state counts; Invisible and Gone both read as hidden.
        /// </summary>
        public static bool IsCustomKeyboardVisible(KeyboardView keyboardView)
        {
            return keyboardView.Visibility == ViewStates.Visible;
        }

        /// <summary>
        /// The remaining callbacks are required by IOnKeyboardActionListener and do nothing.
        /// </summary>
        public void OnPress(Keycode primaryCode)
        {
        }

        public void OnRelease(Keycode primaryCode)
        {

        }

        public void OnText(Java.Lang.ICharSequence text)
        {

        }

        public void SwipeDown()
        {

        }

        public void SwipeLeft()
        {

        }

        public void SwipeRight()
        {

        }

        public void SwipeUp()
        {
        }
    }
}
