/*
 * Root view model for the app. It adds a text binder keyed by the concrete class name, a close
 * helper that uses the shared navigation service, and a WaitingModel that the nested Waiting scope
 * sets and clears.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.Localization;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using selmelia.Data;
using selmelia.Core.Model;
using System;
using static selmelia.Core.App;

namespace selmelia.Core.ViewModels
{
    public abstract class BaseViewModel : MvxViewModel, IBaseViewModel
    {
        private WaitingModel _waiting;

        public IMvxLanguageBinder TextSource => new MvxLanguageBinder(string.Empty, GetType().Name);

        protected async Task CloseAsync()
        {
            await NavigationService.Close(this);
        }

        public WaitingModel WaitingModel
        {
            get => _waiting;
            set => SetProperty(ref _waiting, value);
        }

        /// <summary>
        /// Meant for a using block: construction puts a fresh WaitingModel on the view model and
        /// Dispose sets it back to null, so Text works only in between.
        /// </summary>
        public class Waiting : IDisposable
        {
            private readonly IBaseViewModel _viewModel;

            public Waiting(IBaseViewModel viewModel)
            {
                _viewModel = viewModel;
                _viewModel.WaitingModel = new WaitingModel();
            }

            public string Text
            {
                get => _viewModel.WaitingModel.Text;
                set => _viewModel.WaitingModel.Text = value;
            }

            public void Dispose()
            {
                _viewModel.WaitingModel = null;
            }
        }
    }
}
