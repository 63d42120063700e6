/*
 * Generic bases for view models that take a navigation parameter, return a result, or both.
 * Prepare stores the parameter that MvvmCross passes when navigating. When their view is torn down
 * for good, the result variants cancel a still-pending CloseCompletionSource, so a caller awaiting
 * the result is not left waiting forever.
 */
using MvvmCross.ViewModels;
using selmelia.Data;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter>
    {
        protected TParameter Parameter { get; private set; }

        public void Prepare(TParameter parameter)
        {
            Parameter = parameter;
        }
    }

    public abstract class BaseViewModel<TParameter, TReturn> : BaseViewModel<TParameter>, IMvxViewModel<TParameter, TReturn>, IMvxViewModelResult<TReturn>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Acts only when the view is finishing; a destroyed view that is not finishing leaves
            // the result open, and a task that has already completed is left alone.
            if (viewFinishing &&
                CloseCompletionSource != null &&
                !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted)
                    CloseCompletionSource?.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }

    public abstract class BaseViewModelResult<TReturn> : BaseViewModel, IMvxViewModelResult<TReturn>
    {
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing &&
                CloseCompletionSource != null &&
                !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }
}
