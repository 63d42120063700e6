// Stand-in for MvvmCross's binding layer (binding contexts, fluent binding sets, converters, target bindings; not served here): plain, no binding engine runs. Converters dispatch to their typed overrides.
using System;
using System.Globalization;
using System.Linq.Expressions;
using Android.Content;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>Hands an untyped value (null as default) to the typed override.</summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Convert(value == null ? default : (TFrom)value, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => ConvertBack(value == null ? default : (TTo)value, targetType, parameter, culture);

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} does not convert");

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException($"{GetType().Name} does not convert back");
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
        void DelayBind(Action action);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        public object DataContext { get; set; }
        /// <summary>
        /// The action is dropped and never runs, unlike MvvmCross, which runs it once a data
        /// context is set.
        /// </summary>
        public void DelayBind(Action action) { }
        public void ClearAllBindings() { }
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        public MvxFluentBindingDescriptionSet(TOwningTarget target) { }
        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind() => new MvxFluentBindingDescription<TOwningTarget, TSource>();
        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
            => new MvxFluentBindingDescription<TChildTarget, TSource>();
        /// <summary>
        /// No bindings are created, because the descriptions below record nothing.
        /// </summary>
        public void Apply() { }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        /// <summary>
        /// Every method in this class returns the same instance and ignores its argument, so
        /// property paths, converters and modes are never stored, unlike MvvmCross, which builds a
        /// binding from them.
        /// </summary>
        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName) => this;
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty) => this;
        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath) => this;
        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) => this;
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null) => this;
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null) => this;
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TConverter>(object converterParameter = null)
            where TConverter : IMvxValueConverter, new() => this;
        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => this;
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => this;
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => this;
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext?.DelayBind(action);
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value) => Value = value;
        public object Value { get; }
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target) => Target = target;
        protected object Target { get; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
        public virtual void SubscribeToEvents() { }
        public abstract void SetValue(object value);
        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool isDisposing) { }
    }

    /// <summary>Sets a value on a live target.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) : base(target) { }

        public override void SetValue(object value)
        {
            if (Target != null)
                SetValueImpl(Target, value);
        }

        protected abstract void SetValueImpl(object target, object value);
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) : base(target) { }
        protected new TTarget Target => (TTarget)base.Target;
        public override Type TargetType => typeof(TValue);
        public override void SetValue(object value) => SetValue((TValue)value);
        protected abstract void SetValue(TValue value);
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    public abstract class MvxAndroidTargetBinding : MvvmCross.Binding.Bindings.Target.MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target) { }
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _context;
        private readonly IMvxLayoutInflaterHolder _layoutInflaterHolder;

        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
        {
            _context = context;
            _layoutInflaterHolder = layoutInflaterHolder;
            DataContext = source;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder => _layoutInflaterHolder ?? this;
        public LayoutInflater LayoutInflater => LayoutInflater.From(_context);

        /// <summary>Inflates the layout; no bindings are read from it.</summary>
        public View BindingInflate(int resourceId, ViewGroup viewGroup) => LayoutInflaterHolder.LayoutInflater.Inflate(resourceId, viewGroup, false);
    }

    public static class MvxAndroidBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup);
    }
}
