/*
 * Shows a modal dialog with a scrolling wheel over a list of strings and reports the chosen string
 * through an event. The constructor stores the list and the current choice. OnCreateDialog builds
 * the wheel and sets its starting position. The OK handler maps the wheel position back into the
 * same list before raising the event. The picker and all event subscribers are dropped when the
 * view is torn down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using selmelia.Core.Resources;
using AlertDialog = Android.App.AlertDialog;
using Dialog = Android.App.Dialog;

namespace selmelia.Droid.Fragments
{
   public class ItemPickerFragment : DialogFragment
   {
      private readonly List<string> _items;
      private readonly string _selectedItem;

      private NumberPicker _numberPicker;

      public event EventHandler<string> OnItemSelected;

      public ItemPickerFragment( List<string> items, string selectedItem )
      {
         _items = items;
         _selectedItem = selectedItem;
      }

      /// <summary>
      /// Instances created through this runtime constructor get no list or current choice, so
      /// _items and _selectedItem stay null.
      /// </summary>
      public ItemPickerFragment( IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer ) : base( javaReference, transfer )
      {
      }

      public override Dialog OnCreateDialog( Bundle savedInstanceState )
      {
         var dialogView = Activity.LayoutInflater.Inflate( Resource.Layout.number_picker, null );
         _numberPicker = dialogView.FindViewById<NumberPicker>( Resource.Id.numberPicker );
         _numberPicker.MinValue = 0;
         // Wheel positions equal list indices, so OnPositiveButton can use Value directly as an
         // index into _items.
         _numberPicker.MaxValue = _items.Count - 1;
         // With no real current choice, meaning empty or the placeholder default text, the wheel
         // starts mid-list. For example, 5 items gives 5 / 2 = 2, the third item.
         if( !string.IsNullOrEmpty( _selectedItem ) && !_selectedItem.Equals( Strings.VehicleDetailNumberPickerDefaultText ) )
         {
            var selectedLocationIndex = _items.FindIndex( x => x.Equals( _selectedItem ) );
            _numberPicker.Value = selectedLocationIndex;
         }
         else
         {
            _numberPicker.Value = _items.Count / 2;
         }

         // Replaces the numbers 0..Count-1 on the wheel with the item strings.
         _numberPicker.SetDisplayedValues( _items.ToArray() );
         var dialog = new AlertDialog.Builder( Context )
                      .SetView( dialogView )
                      .SetPositiveButton( Strings.Ok, OnPositiveButton )
                      .SetNegativeButton( Strings.AlertCancel, OnNegativeButton )
                      .Create();
         return dialog;
      }

      private void OnPositiveButton( object sender, DialogClickEventArgs e )
      {
         var selectedItem = _items[_numberPicker.Value];
         OnItemSelected?.Invoke( this, selectedItem );
         (sender as AlertDialog)?.Dismiss();
      }

      private void OnNegativeButton( object sender, DialogClickEventArgs e )
      {
         (sender as AlertDialog)?.Dismiss();
      }

      public override void OnDestroyView()
      {
         base.OnDestroyView();
         _numberPicker.Dispose();
         _numberPicker = null;
         // Clearing the event releases subscribers, so anyone still interested must subscribe
         // again on a new instance.
         OnItemSelected = null;
      }
   }
}
