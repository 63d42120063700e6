/*
 * Configures the MvvmCross Android host. It supplies the view presenter and the core App, and
 * registers the service classes as lazy singletons. It also sets default binding property names
 * and the custom target bindings for views used in layouts. Logging goes through NLog: file,
 * console and debug-output targets are built here before the base class creates the log provider.
 */
using Google.Android.Material.BottomNavigation;

using selmelia.Core;
using selmelia.Core.Services;
using selmelia.Data;
using selmelia.Droid.Bindings;
using selmelia.Droid.Extensions;
using selmelia.Droid.Infrastructure;
using selmelia.Droid.Service;

using FFImageLoading.Cross;

using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;

using NLog.Config;
using NLog.Targets;

using System.IO;
using System.Linq.Expressions;

using Xamarin.Essentials;
using Xamarin.RangeSlider;

using Android.Views;
using Android.Widget;

using LogLevel = NLog.LogLevel;

namespace selmelia.Droid
{
    public class Setup : MvxAndroidSetup
    {
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The view assemblies are passed so the presenter can locate view types for view
            // models.
            return new AppViewPresenter(AndroidViewAssemblies);
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override void InitializeFirstChance()
        {
            // The base initialization runs first; then each creatable type in AlertService's
            // namespace is registered under every interface it implements, created on first
            // resolve and reused after that.
            base.InitializeFirstChance();

            // Services - lazy singleton initialization
            CreatableTypes()
                .InNamespace(typeof(AlertService).Namespace)
                .AsInterfaces()
                .RegisterAsLazySingleton();
        }

        protected override void FillBindingNames(IMvxBindingNameRegistry registry)
        {
            base.FillBindingNames(registry);

            // A binding on an ImageButton or TextView that names no target property binds to
            // Click.
            registry.AddOrOverwrite(typeof(ImageButton), "Click");
            registry.AddOrOverwrite(typeof(TextView), "Click");

            // A Waiting view's default binding target is its Model property.
            registry.AddOrOverwrite<Waiting>(v => v.Model);
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // AppCompat target factories are registered first, then the base set, then the custom
            // bindings below.
            MvxAppCompatSetupHelper.FillTargetFactories(registry);

            base.FillTargetFactories(registry);

            registry.RegisterCustomBindingFactory<ImageButton>(BindingNames.Image, imageButton => new ImageButtonImageTargetBinding(imageButton));
            registry.RegisterCustomBindingFactory<MvxCachedImageView>(BindingNames.ImageColor, imageView => new ImageViewImageColorBinding(imageView));
            registry.RegisterCustomBindingFactory<ImageView>(BindingNames.ImageViewImageBinding, image => new ImageViewImageBinding(image));

            // Registered on View, so any view type can use the Click binding name.
            registry.RegisterCustomBindingFactory<View>(BindingNames.Click, view => new ViewClickTargetBinding(view));
            registry.RegisterCustomBindingFactory<TextView>(BindingNames.TextColor, view => new TextViewColorBinding(view));

            registry.RegisterCustomBindingFactory<MvxCachedImageView>(BindingNames.MvxCachedImageViewUrlBinding, (mvxCachedImageView) => new MvxCachedImageViewUrlBinding(mvxCachedImageView));

            // The lower value, the upper value and the range as a whole each have their own
            // binding name on the slider.
            registry.RegisterCustomBindingFactory<RangeSliderControl>(BindingNames.LowerValue, view => new LowerValueSliderTargetBinding(view));
            registry.RegisterCustomBindingFactory<RangeSliderControl>(BindingNames.UpperValue, view => new UpperValueSliderTargetBinding(view));
            registry.RegisterCustomBindingFactory<RangeSliderControl>(BindingNames.RangeValues, view => new RangeSliderTargetBinding(view));

            // This binding uses a string literal key instead of a BindingNames constant.
            registry.RegisterCustomBindingFactory<BottomNavigationView>("BottomNavigationSelectedBindingKey", view => new MvxBottomNavigationItemChangedBinding(view));
        }

        /// <summary>
        /// Chooses NLog as the provider type that CreateLogProvider configures.
        /// </summary>
        public override MvxLogProviderType GetDefaultLogProviderType()
            => MvxLogProviderType.NLog;
        protected override IMvxLogProvider CreateLogProvider()
        {
            var config = new LoggingConfiguration();

            // see https://github.com/nlog/NLog/wiki/File-target for more config options
            var fileTarget = new FileTarget("fileTarget")
            {
                ArchiveNumbering = ArchiveNumberingMode.Date,
                FileName = Path.Combine(FileSystem.AppDataDirectory, "Logs", "log.txt"),
                MaxArchiveFiles = 5,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = Path.Combine(FileSystem.AppDataDirectory, "Logs", "log_{#####}.txt")
            };
            // The file rolls over daily and keeps at most five date-numbered archives. The "*"
            // rule sends every logger at every level from Trace to Fatal to it.
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, fileTarget, "*");

            var consoleTarget = new ConsoleTarget();
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, consoleTarget, "*");

            // for logging under VS
            var debugTarget = new OutputDebugStringTarget();
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, debugTarget, "*");

            // The configuration is assigned globally before the base builds the NLog-backed
            // provider, so loggers from that provider write to all three targets.
            NLog.LogManager.Configuration = config;

            return base.CreateLogProvider();
        }
    }
}
