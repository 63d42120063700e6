/*
 * Extends the MvvmCross AppCompat presenter so that custom presentation attributes map to show and
 * close handlers. RegisterAttributeTypes binds each attribute type to a fragment, dialog or
 * activity handler, and the framework calls these handlers whenever a view model is shown or
 * closed. The fragment handlers empty the back stack when InitialViewModel is requested or when a
 * request carries the MainStack key. ShowActivity restarts the task at InitialView for
 * InitialViewModel. The close overrides refuse some closes inside the login activity and finish
 * the current activity before the base close runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Droid.Activities;
using selmelia.Droid.Enums;
using selmelia.Droid.Fragments;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace selmelia.Droid.Infrastructure
{
	public class AppViewPresenter : MvxAppCompatViewPresenter
	{
		/// <summary>
		/// Bundle created with a single NavigationMode entry set to BackOrInPlace.
		/// </summary>
		MvxBundle presentationBundle;

		public AppViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
		{
			presentationBundle = new MvxBundle(new Dictionary<string, string>
			{
				{"NavigationMode", "BackOrInPlace"}
			});
		}

		public override void RegisterAttributeTypes()
		{
			base.RegisterAttributeTypes();
			// Each handler casts the attribute back to the MvvmCross base type it expects; the
			// fragment and dialog attributes declared below all derive from
			// MvxFragmentPresentationAttribute, so these casts hold for them.
			AttributeTypesToActionsDictionary.Add(typeof(FragmentPresentationAttribute),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) => ShowInAppFragment(view,
						((MvxFragmentPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) => CloseFragment(viewModel,
						((MvxFragmentPresentationAttribute)attribute))
				});

			// Login-flow fragments go through ShowInitFragment, which applies the same back-stack
			// rules as ShowInAppFragment.
			AttributeTypesToActionsDictionary.Add(typeof(LoginContentPresentation),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) => ShowInitFragment(view,
						((MvxFragmentPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) => CloseFragment(viewModel,
						((MvxFragmentPresentationAttribute)attribute))
				});

			// The three dialog attributes use the base ShowFragment directly, with no back-stack
			// clearing.
			AttributeTypesToActionsDictionary.Add(typeof(DialogPresentationMainViewModel),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) => ShowFragment(view,
						((MvxFragmentPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) => CloseFragment(viewModel,
						((MvxFragmentPresentationAttribute)attribute))
				});

			AttributeTypesToActionsDictionary.Add(typeof(HelpViewDialogPresentation),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) => ShowFragment(view,
						((MvxFragmentPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) => CloseFragment(viewModel,
						((MvxFragmentPresentationAttribute)attribute))
				});

			AttributeTypesToActionsDictionary.Add(typeof(DialogPresentationInitial),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) => ShowFragment(view,
						((MvxFragmentPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) => CloseFragment(viewModel,
						((MvxFragmentPresentationAttribute)attribute))
				});

			// Both activity attributes route to the overridden ShowActivity and CloseActivity
			// below.
			AttributeTypesToActionsDictionary.Add(typeof(ActivityPresentation),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) =>
						ShowActivity(view, ((MvxActivityPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) =>
						CloseActivity(viewModel, ((MvxActivityPresentationAttribute)attribute))
				});

			AttributeTypesToActionsDictionary.Add(typeof(InitActivityPresentation),
				new MvxPresentationAttributeAction
				{
					ShowAction = (view, attribute, request) =>
						ShowActivity(view, ((MvxActivityPresentationAttribute)attribute), request),
					CloseAction = (viewModel, attribute) =>
						CloseActivity(viewModel, ((MvxActivityPresentationAttribute)attribute))
				});
		}

		/// <summary>
		/// InitialViewModel requests empty the back stack and return false without showing
		/// anything. Requests whose presentation values hold the MainStack key empty the stack and
		/// drop all four animations before the base show.
		/// </summary>
		private Task<bool> ShowInitFragment(Type view, MvxFragmentPresentationAttribute attribute,
			MvxViewModelRequest request)
		{
			if (request.ViewModelType == typeof(InitialViewModel))
			{
				// PopBackStackImmediate runs synchronously, so the count drops on each pass; with
				// no fragment manager, the null comparison is false and the loop is skipped.
				while (CurrentFragmentManager?.BackStackEntryCount > 0)
				{
					CurrentFragmentManager.PopBackStackImmediate();
				}

				return Task.FromResult(false);
			}

			// Only the key is checked, and the value stored under MainStack is ignored.
			if (request.PresentationValues != null)
			{
				if (request.PresentationValues.Any(
					x => x.Key.Equals(PresentationBundleKeyOption.MainStack.ToString())))
				{
					while (CurrentFragmentManager?.BackStackEntryCount > 0)
					{
						CurrentFragmentManager.PopBackStackImmediate();
					}

					// int.MinValue is the presenter's value for no custom animation, so the new
					// root appears without transitions; this changes the passed attribute object
					// itself.
					attribute.EnterAnimation = int.MinValue;
					attribute.ExitAnimation = int.MinValue;
					attribute.PopEnterAnimation = int.MinValue;
					attribute.PopExitAnimation = int.MinValue;
				}
			}

			return base.ShowFragment(view, attribute, request);
		}

		/// <summary>
		/// Same logic as ShowInitFragment, used for FragmentPresentationAttribute views in the main
		/// view model's bottom sheet.
		/// </summary>
		private Task<bool> ShowInAppFragment(Type view, MvxFragmentPresentationAttribute attribute,
			MvxViewModelRequest request)
		{
			if (request.ViewModelType == typeof(InitialViewModel))
			{
				while (CurrentFragmentManager?.BackStackEntryCount > 0)
				{
					CurrentFragmentManager.PopBackStackImmediate();
				}

				return Task.FromResult(false);
			}

			if (request.PresentationValues != null)
			{
				if (request.PresentationValues.Any(
					x => x.Key.Equals(PresentationBundleKeyOption.MainStack.ToString())))
				{
					while (CurrentFragmentManager?.BackStackEntryCount > 0)
					{
						CurrentFragmentManager.PopBackStackImmediate();
					}

					attribute.EnterAnimation = int.MinValue;
					attribute.ExitAnimation = int.MinValue;
					attribute.PopEnterAnimation = int.MinValue;
					attribute.PopExitAnimation = int.MinValue;
				}
			}

			return base.ShowFragment(view, attribute, request);
		}

		protected override Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
		{
			// Inside the login activity, a close of SensorInitialSettingsViewModel is refused and
			// reports false.
			if (CurrentActivity is LoginContentActivity && viewModel.GetType() == typeof(SensorInitialSettingsViewModel))
			{
				return Task.FromResult(false);
			}
			
			if (CurrentActivity is LoginContentActivity && attribute is LoginContentPresentation)
			{
				// When the login fragment is the only back-stack entry, the close reports true
				// without popping, so the activity keeps its last fragment.
				if (CurrentFragmentManager?.BackStackEntryCount == 1)
				{
					return Task.FromResult(true);
				}
			}

			return base.CloseFragment(viewModel, attribute);
		}

		protected override Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute,
			MvxViewModelRequest request)
		{
			// For InitialViewModel, the current activity is finished and InitialView is started in
			// a new task; the base show still runs afterwards for the same request.
			if (request.ViewModelType == typeof(InitialViewModel))
			{
				CurrentActivity.Finish();
				var intent = new Intent(Android.App.Application.Context, typeof(InitialView));
				// NewTask is required because the application context, not an activity, starts the
				// intent; ClearTask removes the activities already in that task.
				intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask | ActivityFlags.TaskOnHome);
				Android.App.Application.Context.StartActivity(intent);
			}

			return base.ShowActivity(view, attribute, request);
		}

		protected override Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
		{
			var savedView = CurrentActivity as IMvxView;
			// The comparison is by reference: the close goes ahead only when the visible activity
			// is bound to this same view model instance, and otherwise it reports false and the
			// activity stays open.
			if (savedView == null || savedView.ViewModel != viewModel)
				return Task.FromResult(false);

			// The activity is finished here before the base close runs.
			CurrentActivity.Finish();
			return base.CloseActivity(viewModel, attribute);
		}
	}

	/// <summary>
	/// Cancelable dialog in frame_sign_in, hosted by LoginContentViewModel's activity and added to
	/// the back stack.
	/// </summary>
	public class DialogPresentationInitial : MvxDialogFragmentPresentationAttribute
	{
		public DialogPresentationInitial() : base(true, typeof(LoginContentViewModel), true, enterAnimation: int.MinValue)
		{
			FragmentContentId = Resource.Id.frame_sign_in;
		}
	}

	/// <summary>
	/// Non-cancelable dialog in MainViewModel's BottomSheetLayout, added to the back stack.
	/// </summary>
	public class DialogPresentationMainViewModel : MvxDialogFragmentPresentationAttribute
	{
		public DialogPresentationMainViewModel() : base(false, typeof(MainViewModel), true, enterAnimation: int.MinValue)
		{
			FragmentContentId = Resource.Id.BottomSheetLayout;
		}
	}

	/// <summary>
	/// Fragment in MainViewModel's BottomSheetLayout, added to the back stack and shown through
	/// ShowInAppFragment.
	/// </summary>
	public class FragmentPresentationAttribute : MvxFragmentPresentationAttribute
	{
		public FragmentPresentationAttribute() : base(typeof(MainViewModel), Resource.Id.BottomSheetLayout, true)
		{
		}
	}

	/// <summary>
	/// Carries no settings; its registration routes activities through ShowActivity and
	/// CloseActivity.
	/// </summary>
	public class InitActivityPresentation : MvxActivityPresentationAttribute
	{
	}

	/// <summary>
	/// Fragment in LoginContentViewModel's frame_sign_in, added to the back stack, shown through
	/// ShowInitFragment and subject to the single-entry close rule.
	/// </summary>
	public class LoginContentPresentation : MvxFragmentPresentationAttribute
	{
		public LoginContentPresentation() : base(typeof(LoginContentViewModel), Resource.Id.frame_sign_in, true)
		{
		}
	}

	/// <summary>
	/// Cancelable help dialog shown in frame_help under MainViewModel, with no enter animation.
	/// </summary>
	public class HelpViewDialogPresentation : MvxDialogFragmentPresentationAttribute
	{
		public HelpViewDialogPresentation() : base(true, typeof(MainViewModel), enterAnimation: int.MinValue)
		{
			FragmentContentId = Resource.Id.frame_help;
		}
	}
}
