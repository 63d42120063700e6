/*
 * Binds a view's click to an IMvxCommand. The constructor attaches the click handler once, the
 * binding only stores the command it is given, and each click runs whatever command is stored at
 * that moment.
 */
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.Target;
using System;
using System.Windows.Input;

namespace selmelia.Droid.Bindings
{
    public class ViewClickTargetBinding
        : MvxAndroidTargetBinding
    {
        private readonly View view;
        private IMvxCommand command;

        public ViewClickTargetBinding(View target)
            : base(target)
        {
            view = target;
            view.Click += OnClick;
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value)
        {
            // The value must implement IMvxCommand; a null value removes the command.
            command = (IMvxCommand)value;
        }

        private void OnClick(object sender, EventArgs e)
        {
            // Clicks that happen before a command is bound, or after it is set to null, do
            // nothing.
            command?.Execute();
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
        }
    }
}
