// Stand-in for the non-Android parts of MvvmCross.Base and MvvmCross.Binding (MvvmCross is not served here): small
// extensions and the binding-name and target-factory registries that the setup fills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using MvvmCross.Binding.Bindings.Target;

namespace MvvmCross.Base
{
    public static class MvxDisposableExtensions
    {
        public static void DisposeIfDisposable(this object thing) => (thing as IDisposable)?.Dispose();
    }
}

namespace MvvmCross.Binding.Extensions
{
    /// <summary>Count and ElementAt for a plain (non-generic) IEnumerable, as item sources are.</summary>
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items is ICollection collection)
                return collection.Count;
            var count = 0;
            foreach (var _ in items)
                count++;
            return count;
        }

        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items is IList list)
                return list[position];
            foreach (var item in items)
                if (position-- == 0)
                    return item;
            throw new ArgumentOutOfRangeException(nameof(position));
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public interface IMvxTargetBinding : IDisposable
    {
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    /// <summary>The default binding property name per view type.</summary>
    public interface IMvxBindingNameRegistry
    {
        void AddOrOverwrite(Type type, string name);
        void AddOrOverwrite<T>(Expression<Func<T, object>> nameExpression);
    }

    /// <summary>Custom target bindings by view type and binding name.</summary>
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterCustomBindingFactory<TView>(string name, Func<TView, IMvxTargetBinding> factory) where TView : class;
    }

    /// <summary>
    /// Names are only stored; unlike the MvvmCross registry, this stub gives no way to read a name
    /// back for a view type.
    /// </summary>
    public class MvxBindingNameRegistry : IMvxBindingNameRegistry
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

        public void AddOrOverwrite(Type type, string name) => _names[type] = name;

        public void AddOrOverwrite<T>(Expression<Func<T, object>> nameExpression)
            => AddOrOverwrite(typeof(T), ((MemberExpression)(nameExpression.Body is UnaryExpression unary ? unary.Operand : nameExpression.Body)).Member.Name);
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), Func<object, IMvxTargetBinding>> _factories = new Dictionary<(Type, string), Func<object, IMvxTargetBinding>>();

        /// <summary>
        /// This stub only stores the factory, wrapped to cast its target, and offers no way to
        /// create a binding from it, unlike MvvmCross.
        /// </summary>
        public void RegisterCustomBindingFactory<TView>(string name, Func<TView, IMvxTargetBinding> factory) where TView : class
            => _factories[(typeof(TView), name)] = target => factory((TView)target);
    }
}
