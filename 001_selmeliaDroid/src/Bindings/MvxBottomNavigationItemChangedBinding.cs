/*
 * Target binding for a BottomNavigationView. The view model's command arrives through
 * SetValueImpl. Each item selection looks up the item's menu position and runs the command with
 * the tab id at that index. The selection handler is attached in the constructor and detached on
 * dispose.
 */
using System;
using System.Windows.Input;
using Google.Android.Material.BottomNavigation;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace selmelia.Droid.Bindings
{
    /// <summary>
    /// Runs the bound command with the tab id of the selected bottom navigation item.
    /// </summary>
    public class MvxBottomNavigationItemChangedBinding : MvxAndroidTargetBinding
    {
        // Tab ids of the view models, in the order of the menu items (Live, Diagram, Map, Settings).
        private static readonly string[] TabIds = { "live", "graph", "map", "settings" };

        private readonly BottomNavigationView _bottomNavigationView;
        private ICommand _command;

        public MvxBottomNavigationItemChangedBinding(BottomNavigationView bottomNavigationView) : base(bottomNavigationView)
        {
            _bottomNavigationView = bottomNavigationView;
            _bottomNavigationView.NavigationItemSelected += OnNavigationItemSelected;
        }

        /// <summary>
        /// Only the command flows from the view model to the view; nothing is written back.
        /// </summary>
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            _command = (ICommand)value;
        }

        private void OnNavigationItemSelected(object sender, BottomNavigationView.NavigationItemSelectedEventArgs e)
        {
            var menu = _bottomNavigationView.Menu;
            // Both bounds hold. Selecting the third item (index 2) runs the command with "map",
            // and an item beyond the fourth runs nothing.
            for (var i = 0; i < menu.Size() && i < TabIds.Length; i++)
            {
                if (menu.GetItem(i).ItemId == e.Item.ItemId)
                {
                    // Selections made before the command is bound are ignored.
                    _command?.Execute(TabIds[i]);
                    return;
                }
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
                _bottomNavigationView.NavigationItemSelected -= OnNavigationItemSelected;
            base.Dispose(isDisposing);
        }
    }
}
