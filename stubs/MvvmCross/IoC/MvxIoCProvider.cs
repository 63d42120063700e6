// Stand-in for MvvmCross's IoC container (MvvmCross is not served here): registration, lazy singletons,
// constructor injection and the convention scan that selmelia calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross
{
    public static class Mvx
    {
        private static IoC.IMvxIoCProvider _ioCProvider;

        public static IoC.IMvxIoCProvider IoCProvider
        {
            get => _ioCProvider ??= new IoC.MvxIoCProvider();
            internal set => _ioCProvider = value;
        }
    }
}

namespace MvvmCross.IoC
{
    /// <summary>
    /// This stub's interface has only these members, whereas MvvmCross's IMvxIoCProvider also
    /// offers TryResolve, RegisterType, child containers and more.
    /// </summary>
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type interfaceType, Func<object> theConstructor);
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_resolvers)
                return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_resolvers)
            {
                if (!_resolvers.TryGetValue(type, out resolver))
                    throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
            }
            return resolver();
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        /// <summary>Builds the type through its public constructor with the most parameters, each resolved here.</summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new MvxIoCResolveException($"No public constructor on {type.FullName}");
            var arguments = constructor.GetParameters().Select(p =>
                p.HasDefaultValue && !CanResolve(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Register(typeof(TInterface), () => theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), theConstructor);

        public void RegisterSingleton(Type interfaceType, Func<object> theConstructor)
            => Register(interfaceType, new LazySingleton(theConstructor).Get);

        private void Register(Type type, Func<object> resolver)
        {
            lock (_resolvers)
                _resolvers[type] = resolver;
        }

        /// <summary>Built once on first use; a failed construction is tried again on the next use.</summary>
        internal class LazySingleton
        {
            private readonly Func<object> _constructor;
            private object _instance;
            private bool _constructing;

            public LazySingleton(Func<object> constructor)
            {
                _constructor = constructor;
            }

            public object Get()
            {
                lock (this)
                {
                    if (_instance != null)
                        return _instance;
                    if (_constructing)
                        throw new MvxIoCResolveException("Circular dependency while constructing a singleton");
                    _constructing = true;
                    try
                    {
                        return _instance = _constructor();
                    }
                    finally
                    {
                        _constructing = false;
                    }
                }
            }
        }
    }

    public static class MvxIoCExtensions
    {
        public static void LazyConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
            where TInterface : class where TType : class, TInterface
            => ioc.RegisterSingleton<TInterface>(() => ioc.IoCConstruct<TType>());

        public static void LazyConstructAndRegisterSingleton<TInterface>(this IMvxIoCProvider ioc, Func<TInterface> constructor)
            where TInterface : class
            => ioc.RegisterSingleton<TInterface>(constructor);
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    /// <summary>The convention scan: pick creatable types by name or namespace and register them for their interfaces.</summary>
    public static class MvxTypeExtensions
    {
        /// <summary>
        /// GetTypes here throws when any type of the assembly fails to load, whereas MvvmCross's
        /// scan catches that load error instead of failing.
        /// </summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
            => assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any()
                && !t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false));

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<Type> InNamespace(this IEnumerable<Type> types, string namespaceName)
            => types.Where(t => t.Namespace == namespaceName);

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>One lazily built instance per implementation, registered for each of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                var singleton = new MvxIoCProvider.LazySingleton(() => ioc.IoCConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                    ioc.RegisterSingleton(serviceType, singleton.Get);
            }
        }
    }
}
