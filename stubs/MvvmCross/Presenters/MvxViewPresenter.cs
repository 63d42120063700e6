// Stand-in for MvvmCross.Presenters and MvvmCross.Views (MvvmCross is not served here): the presenter contract,
// presentation attributes, and a console presenter that "shows" a view model as a shown view would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxPresentationAttributeAction
    {
        public Func<Type, MvxBasePresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }
        public Func<IMvxViewModel, MvxBasePresentationAttribute, Task<bool>> CloseAction { get; set; }
    }

    public interface IMvxOverridePresentationAttribute
    {
        MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request);
    }

    /// <summary>
    /// Keeps the shown view models as a stack. Show runs the view lifecycle (the covered screen disappears, the new one is
    /// created and appears) and writes the screen's name to the console; Close runs it backwards.
    /// </summary>
    public class MvxConsoleViewPresenter : IMvxViewPresenter
    {
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();

        public IMvxViewModel Current
        {
            get { lock (_stack) return _stack.LastOrDefault(); }
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance
                ?? (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            IMvxViewModel covered;
            lock (_stack)
            {
                covered = _stack.LastOrDefault();
                if (covered == viewModel)
                    return Task.FromResult(true);
                _stack.Remove(viewModel);
                _stack.Add(viewModel);
            }
            covered?.ViewDisappearing();
            covered?.ViewDisappeared();
            Console.WriteLine($"[screen] {viewModel.GetType().Name}");
            viewModel.ViewCreated();
            viewModel.ViewAppearing();
            viewModel.ViewAppeared();
            return Task.FromResult(true);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            IMvxViewModel uncovered;
            lock (_stack)
            {
                if (!_stack.Remove(viewModel))
                    return Task.FromResult(false);
                uncovered = _stack.LastOrDefault();
            }
            viewModel.ViewDisappearing();
            viewModel.ViewDisappeared();
            viewModel.ViewDestroy(true);
            if (uncovered != null)
            {
                Console.WriteLine($"[screen] {uncovered.GetType().Name}");
                uncovered.ViewAppearing();
                uncovered.ViewAppeared();
            }
            return Task.FromResult(true);
        }
    }
}

namespace MvvmCross.Presenters.Attributes
{
    public abstract class MvxBasePresentationAttribute : Attribute
    {
    }
}

namespace MvvmCross.Views
{
    public interface IMvxView
    {
        IMvxViewModel ViewModel { get; set; }
    }
}
