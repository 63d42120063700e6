// Stand-in for MvvmCross's MvxAndroidSetup, the AppCompat splash screen and setup helper (not served here): Android presenter and top-activity holder over the MvvmCross stand-in's setup.
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Presenters;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup
    {
        /// <summary>The assembly of the app's setup, where its activities and fragments are.</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        /// <summary>The top activity is registered first, so services registered afterwards can take it in their constructors.</summary>
        protected override void InitializeFirstChance()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            base.InitializeFirstChance();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    /// <summary>The launcher: runs the setup, becomes the top activity and starts the app (its first view model).</summary>
    public abstract class MvxSplashScreenAppCompatActivity<TMvxAndroidSetup, TApplication> : MvxAppCompatActivity
        where TMvxAndroidSetup : MvxAndroidSetup, new() where TApplication : class, MvvmCross.ViewModels.IMvxApplication
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            new TMvxAndroidSetup().Initialize();
            ((MvxAndroidCurrentTopActivity)Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>()).Activity = this;
            Mvx.IoCProvider.Resolve<MvvmCross.ViewModels.IMvxAppStart>().Start();
        }
    }

    public static class MvxAppCompatSetupHelper
    {
        /// <summary>No AppCompat view needs a target binding of its own here.</summary>
        public static void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }
    }
}
