// Stand-in for MvvmCross.Core's setup (MvvmCross is not served here): the start-up sequence that a platform setup
// derives from: container, logging, first chance, messenger, navigation, presenter, binding registries, app.
using System;
using System.Collections.Generic;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using NLog.Config;
using NLog.Targets;

namespace MvvmCross.Core
{
    /// <summary>
    /// Call Initialize() once (or InitializePrimary() then InitializeSecondary()), then start the app with
    /// Mvx.IoCProvider.Resolve&lt;IMvxAppStart&gt;().Start().
    /// </summary>
    public abstract class MvxSetup
    {
        public void Initialize()
        {
            InitializePrimary();
            InitializeSecondary();
        }

        /// <summary>A fresh container, the log provider, then the platform's first chance.</summary>
        public virtual void InitializePrimary()
        {
            Mvx.IoCProvider = new MvxIoCProvider();
            Mvx.IoCProvider.RegisterSingleton(CreateLogProvider());
            InitializeFirstChance();
        }

        /// <summary>Messenger, navigation, view presenter and binding registries, then the app's own Initialize.</summary>
        public virtual void InitializeSecondary()
        {
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            ioc.RegisterSingleton(CreateViewPresenter());

            var bindingNames = new MvxBindingNameRegistry();
            FillBindingNames(bindingNames);
            ioc.RegisterSingleton<IMvxBindingNameRegistry>(bindingNames);
            var targetFactories = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(targetFactories);
            ioc.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);

            var app = CreateApp();
            ioc.RegisterSingleton(app);
            app.Initialize();
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected abstract IMvxApplication CreateApp();

        protected virtual IMvxViewPresenter CreateViewPresenter() => new MvxConsoleViewPresenter();

        protected virtual void FillBindingNames(IMvxBindingNameRegistry registry)
        {
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        /// <summary>The creatable types of the assembly that holds the platform setup.</summary>
        protected IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        public virtual MvxLogProviderType GetDefaultLogProviderType() => MvxLogProviderType.Console;

        /// <summary>All log providers hand on to NLog; for Console, NLog gets a console target if it has no configuration yet.</summary>
        protected virtual IMvxLogProvider CreateLogProvider()
        {
            if (GetDefaultLogProviderType() == MvxLogProviderType.Console && NLog.LogManager.Configuration == null)
            {
                var config = new LoggingConfiguration();
                config.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, new ConsoleTarget(), "*");
                NLog.LogManager.Configuration = config;
            }
            return new NLogLogProvider();
        }
    }
}
