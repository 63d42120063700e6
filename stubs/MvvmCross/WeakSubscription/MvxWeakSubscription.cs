// Stand-in for MvvmCross.WeakSubscription (MvvmCross is not served here): event subscriptions that do not keep the subscriber alive.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace MvvmCross.WeakSubscription
{
    public static class MvxWeakSubscriptionExtensions
    {
        public static IDisposable WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler)
            where TSource : class
            => new MvxWeakEventSubscription<EventArgs>(source, typeof(TSource), eventName, eventHandler.Target, eventHandler.Method, eventHandler);

        public static IDisposable WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : class
            => new MvxWeakEventSubscription<TEventArgs>(source, typeof(TSource), eventName, eventHandler.Target, eventHandler.Method, eventHandler);

        /// <summary>Passes on only the changes of the named property (and "all properties" changes).</summary>
        public static IDisposable WeakSubscribe<TProperty>(this INotifyPropertyChanged source, Expression<Func<TProperty>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            var name = ((MemberExpression)(property.Body is UnaryExpression unary ? unary.Operand : property.Body)).Member.Name;
            EventHandler<PropertyChangedEventArgs> filtered = (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    eventHandler(sender, e);
            };
            return new MvxWeakEventSubscription<PropertyChangedEventArgs>(source, typeof(INotifyPropertyChanged), nameof(INotifyPropertyChanged.PropertyChanged),
                filtered.Target, filtered.Method, filtered);
        }
    }

    /// <summary>
    /// The token: it holds the handler, so the handler's object lives at least as long as the token. The source holds
    /// only the forwarder, which reaches the handler's object weakly and unhooks itself once that object is gone.
    /// </summary>
    internal sealed class MvxWeakEventSubscription<TEventArgs> : IDisposable
    {
        private readonly Forwarder _forwarder;
        private readonly object _handler;

        public MvxWeakEventSubscription(object source, Type sourceType, string eventName, object target, MethodInfo method, object handler)
        {
            var eventInfo = sourceType.GetEvent(eventName) ?? source.GetType().GetEvent(eventName)
                ?? throw new ArgumentException($"Event {eventName} not found on {sourceType.Name}");
            // The handler delegate is kept strongly, so a lambda's closure lives as long as this
            // token, and the Forwarder keeps the source strongly as well. MvvmCross's own
            // subscription keeps only weak references to the source and to the handler's target,
            // so there a closure that nothing else holds can be collected and stop receiving
            // events.
            _handler = handler;
            _forwarder = new Forwarder(source, eventInfo, target, method);
        }

        public void Dispose() => _forwarder.Unhook();

        private sealed class Forwarder
        {
            private readonly object _source;
            private readonly EventInfo _event;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Delegate _delegate;

            public Forwarder(object source, EventInfo eventInfo, object target, MethodInfo method)
            {
                _source = source;
                _event = eventInfo;
                _target = target == null ? null : new WeakReference(target);
                _method = method;
                _delegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, typeof(Forwarder).GetMethod(nameof(OnEvent)));
                _event.AddEventHandler(source, _delegate);
            }

            public void Unhook() => _event.RemoveEventHandler(_source, _delegate);

            public void OnEvent(object sender, TEventArgs e)
            {
                var target = _target?.Target;
                if (_target != null && target == null)
                {
                    Unhook();
                    return;
                }
                try
                {
                    _method.Invoke(target, new object[] { sender, e });
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
