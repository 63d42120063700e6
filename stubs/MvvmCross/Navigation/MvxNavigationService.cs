// Stand-in for MvvmCross.Navigation (MvvmCross is not served here): builds view models through the IoC
// container, runs Prepare/Initialize, hands them to the view presenter and returns their results.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Logging;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    /// <summary>
    /// This stub interface has no navigation events such as WillNavigate or DidClose and no
    /// ChangePresentation, all of which MvvmCross's navigation service offers.
    /// </summary>
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;

        Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>;

        Task Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);

        Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private static IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        /// <summary>
        /// Every cancellationToken is ignored in this stub, so cancelling neither stops a
        /// navigation nor ends the wait for a result, whereas MvvmCross honours the token.
        /// </summary>
        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
            => Show(Create<TViewModel>(), presentationBundle);

        public Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = Create<TViewModel>();
            return Show(viewModel, presentationBundle, () => viewModel.Prepare(param));
        }

        /// <summary>Completes when the view model is closed with a result; a view model closed without one gives default.</summary>
        public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter, TResult>
        {
            var viewModel = Create<TViewModel>();
            var closed = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            viewModel.CloseCompletionSource = closed;
            await Show(viewModel, presentationBundle, () => viewModel.Prepare(param));
            try
            {
                return (TResult)await closed.Task;
            }
            catch (OperationCanceledException)
            {
                return default;
            }
        }

        public Task Navigate(IMvxViewModel viewModel, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            => Show(viewModel, presentationBundle);

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
            => Presenter.Close(viewModel);

        /// <summary>The result is set before the view closes, so the view's destroy does not cancel it.</summary>
        public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result, CancellationToken cancellationToken = default)
        {
            viewModel.CloseCompletionSource?.TrySetResult(result);
            return Close(viewModel, cancellationToken);
        }

        private static TViewModel Create<TViewModel>() => (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));

        /// <summary>Prepare, then Initialize; the view is shown while Initialize runs, and a failed Initialize is logged.</summary>
        private static async Task Show(IMvxViewModel viewModel, IMvxBundle presentationBundle, Action prepareParameter = null)
        {
            viewModel.Prepare();
            prepareParameter?.Invoke();
            var initialize = Run(viewModel.Initialize);
            await Presenter.Show(new MvxViewModelInstanceRequest(viewModel, presentationBundle));
            try
            {
                await initialize;
            }
            catch (Exception ex)
            {
                MvxLogHost.Warn(ex, $"Initialize of {viewModel.GetType().Name} failed");
            }
        }

        private static Task Run(Func<Task> action)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }
    }
}
