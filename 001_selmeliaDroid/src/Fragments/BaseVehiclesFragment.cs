/*
 * Hosts a horizontal carousel of vehicle cards, bound to a BaseVehiclesViewModel, together with a
 * waiting indicator. OnCreateView locks the top activity to portrait and creates the indicator. It
 * then inflates the card list, wires its adapter, decoration and layout manager, and binds items,
 * click navigation and waiting state to the view model. OnPause hides the indicator, and
 * OnDestroyView releases the orientation lock and disposes the indicator.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using selmelia.Core.ViewModels;
using selmelia.Droid.Adapter;
using selmelia.Droid.Extensions;
using selmelia.Droid.Helpers;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using selmelia.Droid.Events;

namespace selmelia.Droid.Fragments
{
	public class BaseVehiclesFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : BaseVehiclesViewModel
	{
		public MvxRecyclerView cards;
		protected View view;
		private MvxFluentBindingDescriptionSet<BaseVehiclesFragment<TViewModel>, TViewModel> set;
		protected Activity TopActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

		public Waiting _waiting;

		protected BaseVehiclesFragment()
		{
		}
		protected BaseVehiclesFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Any views already in container are cleared first.
			container.RemoveAllViewsInLayout();
			base.OnCreateView(inflater, container, savedInstanceState);

			// The portrait lock lasts until OnDestroyView sets the orientation back to
			// Unspecified.
			TopActivity.RequestedOrientation = ScreenOrientation.Portrait;

			// The indicator created here is later bound to WaitingModel, then hidden and disposed
			// by OnPause and OnDestroyView.
			_waiting = TopActivity.Waiting();

			var layoutInflater = LayoutInflater.From(Context);
			if (layoutInflater != null)
			{
				// With attachToRoot false, Inflate returns the layout's own root without attaching
				// it, and the lookup below searches within it.
				view = layoutInflater.Inflate(Resource.Layout.activity_cards, container, false);

				cards = view.FindViewById<MvxRecyclerView>(Resource.Id.cards);

				cards.ItemTemplateSelector = new VehicleTemplateSelector();

				var adapter = new VehiclesAdapter((IMvxAndroidBindingContext)BindingContext, Context, TopActivity.WindowManager);
				// The decoration receives the configuration orientation as it stands when this
				// line runs.
				cards.AddItemDecoration(new HorizonalSpaceItemDecoration(Resources.Configuration.Orientation, TopActivity.WindowManager));
				cards.SetLayoutManager(new CarouselHorizontalLayoutManager(Context));
				cards.Adapter = adapter;

				// None of the three bindings below takes effect until Apply is called.
				set = this.CreateBindingSet<BaseVehiclesFragment<TViewModel>, TViewModel>();

				set.Bind(adapter).For(x => x.ItemsSource).To(x => x.Items);
				set.Bind(_waiting).For(x => x.Model).To(vm => vm.WaitingModel);
				// A tap on a card runs NavigateToDetailCommand with the tapped item as its
				// parameter.
				set.Bind(adapter).For(v => v.ItemClick).To(x => x.NavigateToDetailCommand);

				set.Apply();
				return view;
			}
			// In this fallback an empty view is returned with no bindings, and cards stays null.
			return new View(Context);
		}

		public override void OnPause()
		{
			_waiting.Hidden = true;

			base.OnPause();
		}

		public override void OnDestroyView()
		{
			// Releases the portrait lock taken in OnCreateView.
			TopActivity.RequestedOrientation = ScreenOrientation.Unspecified;

			_waiting.Hidden = true;
			// The indicator is disposed and its reference cleared, so this instance no longer
			// holds it.
			_waiting.DisposeIfDisposable();
			_waiting = null;

			base.OnDestroyView();
		}
	}
}
