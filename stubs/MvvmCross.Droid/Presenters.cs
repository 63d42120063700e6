// Stand-in for MvvmCross's Android presenters and presentation attributes (not served here): showing a view model runs its view lifecycle and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using AndroidX.Fragment.App;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    public class MvxActivityPresentationAttribute : MvxBasePresentationAttribute
    {
    }

    public class MvxFragmentPresentationAttribute : MvxBasePresentationAttribute
    {
        /// <summary>android.R.id.content, the activity's content frame.</summary>
        public const int AndroidContentId = 16908290;

        public MvxFragmentPresentationAttribute(Type activityHostViewModelType = null, int fragmentContentId = AndroidContentId,
            bool addToBackStack = false)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
        }

        public Type ActivityHostViewModelType { get; set; }
        public int FragmentContentId { get; set; }
        public bool AddToBackStack { get; set; }
        public int EnterAnimation { get; set; } = int.MinValue;
        public int ExitAnimation { get; set; } = int.MinValue;
        public int PopEnterAnimation { get; set; } = int.MinValue;
        public int PopExitAnimation { get; set; } = int.MinValue;
    }

    /// <summary>Two constructors, with animations given as resource ids or as resource names.</summary>
    public class MvxDialogFragmentPresentationAttribute : MvxFragmentPresentationAttribute
    {
        public MvxDialogFragmentPresentationAttribute(bool cancelable = true, Type activityHostViewModelType = null, bool addToBackStack = false,
            int enterAnimation = int.MinValue)
            : base(activityHostViewModelType, AndroidContentId, addToBackStack)
        {
            Cancelable = cancelable;
            EnterAnimation = enterAnimation;
        }

        /// <summary>
        /// The enterAnimation name is ignored in this stub, so EnterAnimation keeps int.MinValue,
        /// unlike MvvmCross, which looks the name up as an Android animation resource id.
        /// </summary>
        public MvxDialogFragmentPresentationAttribute(bool cancelable = true, Type activityHostViewModelType = null, bool addToBackStack = false,
            string enterAnimation = null)
            : base(activityHostViewModelType, AndroidContentId, addToBackStack)
        {
            Cancelable = cancelable;
        }

        public bool Cancelable { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>
    /// Show: the view type whose base is bound to the request's view model, its attribute (asked of the view when it overrides it, else
    /// declared on it, else by kind), then the action registered for that attribute type (or its nearest base). The default actions show
    /// the view model as a shown view would: lifecycle and screen name through the console presenter; an activity becomes the top activity.
    /// A view model without a view is shown the same way.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        private readonly MvxConsoleViewPresenter _screens = new MvxConsoleViewPresenter();
        private readonly Dictionary<Type, MvxBasePresentationAttribute> _shownWith = new Dictionary<Type, MvxBasePresentationAttribute>();
        private Dictionary<Type, MvxPresentationAttributeAction> _actions;
        private Dictionary<Type, Type> _viewTypes;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies) => AndroidViewAssemblies = androidViewAssemblies;

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        /// <summary>The view model on screen (the last one shown and not closed).</summary>
        public IMvxViewModel Current => _screens.Current;

        protected virtual Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary
        {
            get
            {
                if (_actions == null)
                {
                    _actions = new Dictionary<Type, MvxPresentationAttributeAction>();
                    RegisterAttributeTypes();
                }
                return _actions;
            }
        }

        public virtual void RegisterAttributeTypes()
        {
            _actions.Add(typeof(MvxActivityPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowActivity(view, (MvxActivityPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => CloseActivity(viewModel, (MvxActivityPresentationAttribute)attribute)
            });
            _actions.Add(typeof(MvxFragmentPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowFragment(view, (MvxFragmentPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => CloseFragment(viewModel, (MvxFragmentPresentationAttribute)attribute)
            });
            _actions.Add(typeof(MvxDialogFragmentPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowDialogFragment(view, (MvxDialogFragmentPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => CloseFragment(viewModel, (MvxFragmentPresentationAttribute)attribute)
            });
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = ViewTypeFor(request.ViewModelType);
            if (viewType == null)
                return _screens.Show(request);
            var attribute = PresentationAttributeFor(viewType, request);
            lock (_shownWith)
                _shownWith[request.ViewModelType] = attribute;
            return ActionFor(attribute).ShowAction(viewType, attribute, request);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            MvxBasePresentationAttribute attribute;
            lock (_shownWith)
                _shownWith.TryGetValue(viewModel.GetType(), out attribute);
            return attribute == null ? _screens.Close(viewModel) : ActionFor(attribute).CloseAction(viewModel, attribute);
        }

        /// <summary>
        /// The activity is made, gets the view model and becomes the top activity; once its view model is shown, it runs its
        /// lifecycle as Android would: the one in front pauses, the new one is created, started and resumed, then the one
        /// it covers stops (or is destroyed when it keeps no history).
        /// </summary>
        protected virtual Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var viewModel = ViewModelFor(request);
            var covered = CurrentActivity;
            // The activity is made by its constructor in this stub, unlike MvvmCross, which starts
            // the activity through an Android Intent and leaves its creation to the system.
            var activity = (Activity)Activator.CreateInstance(view);
            if (activity is IMvxView mvxView)
                mvxView.ViewModel = viewModel;
            if (Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>() is MvxAndroidCurrentTopActivity top)
                top.Activity = activity;
            var shown = _screens.Show(new MvxViewModelInstanceRequest(viewModel));
            covered?.MoveToState(Math.Min(covered.LifecycleState, 2));
            activity.MoveToState(3);
            var noHistory = covered?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true;
            covered?.MoveToState(Math.Min(covered.LifecycleState, noHistory ? 0 : 1));
            return shown;
        }

        /// <summary>The host activity's view model is navigated to first when another activity (or none) is in front.</summary>
        protected virtual async Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var host = attribute.ActivityHostViewModelType;
            if (host != null && (CurrentActivity as IMvxView)?.ViewModel?.GetType() != host && ViewTypeFor(host) != null)
                await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate((IMvxViewModel)Mvx.IoCProvider.IoCConstruct(host));
            // No fragment transaction is made here, so FragmentContentId, AddToBackStack and the
            // animations go unused, unlike MvvmCross, which commits a fragment transaction into
            // the container with that id.
            return await _screens.Show(new MvxViewModelInstanceRequest(ViewModelFor(request)));
        }

        /// <summary>
        /// Cancelable is not applied and no dialog is shown; unlike MvvmCross, this stub handles a
        /// dialog fragment exactly like any other fragment.
        /// </summary>
        protected virtual Task<bool> ShowDialogFragment(Type view, MvxDialogFragmentPresentationAttribute attribute, MvxViewModelRequest request)
            => ShowFragment(view, attribute, request);

        /// <summary>
        /// Only the console stack is popped; unlike MvvmCross, the activity is not finished.
        /// </summary>
        protected virtual Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute) => _screens.Close(viewModel);

        /// <summary>
        /// No fragment is removed or dismissed through a fragment manager, as MvvmCross would do;
        /// only the console stack changes.
        /// </summary>
        protected virtual Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute) => _screens.Close(viewModel);

        private static IMvxViewModel ViewModelFor(MvxViewModelRequest request)
            => (request as MvxViewModelInstanceRequest)?.ViewModelInstance ?? (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);

        private MvxPresentationAttributeAction ActionFor(MvxBasePresentationAttribute attribute)
        {
            for (var type = attribute.GetType(); type != null; type = type.BaseType)
                if (AttributeTypesToActionsDictionary.TryGetValue(type, out var action))
                    return action;
            throw new KeyNotFoundException($"No presentation action for {attribute.GetType().Name}");
        }

        private static MvxBasePresentationAttribute PresentationAttributeFor(Type viewType, MvxViewModelRequest request)
        {
            if (typeof(IMvxOverridePresentationAttribute).IsAssignableFrom(viewType)
                && ((IMvxOverridePresentationAttribute)Activator.CreateInstance(viewType)).PresentationAttribute(request) is MvxBasePresentationAttribute overridden)
                return overridden;
            return (MvxBasePresentationAttribute)viewType.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true).FirstOrDefault()
                ?? (typeof(Activity).IsAssignableFrom(viewType) ? new MvxActivityPresentationAttribute() : new MvxFragmentPresentationAttribute());
        }

        /// <summary>A concrete view whose generic base takes the view model type (as BaseFragment&lt;LoginViewModel&gt;).</summary>
        private Type ViewTypeFor(Type viewModelType)
        {
            lock (_shownWith)
            {
                if (_viewTypes == null)
                {
                    _viewTypes = new Dictionary<Type, Type>();
                    foreach (var type in AndroidViewAssemblies.SelectMany(a => a.GetTypes()))
                    {
                        if (type.IsAbstract || type.ContainsGenericParameters || !typeof(IMvxView).IsAssignableFrom(type))
                            continue;
                        for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                            if (baseType.IsGenericType && typeof(IMvxViewModel).IsAssignableFrom(baseType.GetGenericArguments()[0]))
                            {
                                _viewTypes.TryAdd(baseType.GetGenericArguments()[0], type);
                                break;
                            }
                    }
                }
                return _viewTypes.TryGetValue(viewModelType, out var viewType) ? viewType : null;
            }
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatViewPresenter : MvvmCross.Platforms.Android.Presenters.MvxAndroidViewPresenter
    {
        public MvxAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies) { }

        protected AndroidX.Fragment.App.FragmentManager CurrentFragmentManager => (CurrentActivity as FragmentActivity)?.SupportFragmentManager;
    }
}
