/*
 * Shared list-screen logic: subclasses implement GetItemsAsync, which loads data and hands it to
 * UpdateItems for the bound Items collection. Reloads come from ViewAppearing, from RefreshCommand
 * and from any RefreshMessage on the messenger. Only the message path runs without setting
 * IsRefreshing. IsEmpty follows Items through a CollectionChanged handler attached in Prepare and
 * detached, together with the messenger subscription, in ViewDestroy. Items are
 * BaseTeaserViewModel instances, each carrying its own detail command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Extensions;
using selmelia.Core.Messages;
using selmelia.Core.ViewModels.Settings;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;

using static selmelia.Core.App;

namespace selmelia.Core.ViewModels
{
    public abstract class BaseListViewModel<T> : BaseViewModel
        where T : BaseTeaserViewModel
    {
        /// <summary>
        /// Kept in a field because an MvvmCross messenger subscription stays active only while its
        /// token is referenced, and ViewDestroy needs it to unsubscribe.
        /// </summary>
        private readonly MvxSubscriptionToken reloadSubscriptionToken;
        private ObservableCollection<T> items;
        private bool isRefreshing;
        private bool isEmpty;

        protected BaseListViewModel() : base()
        {
            reloadSubscriptionToken = Messenger.Subscribe<RefreshMessage>(RefreshSilent);
            Items = new ObservableCollection<T>();
        }

        protected abstract Task GetItemsAsync();

        public IMvxAsyncCommand<T> NavigateToDetailCommand => new MvxAsyncCommand<T>(NavigateToDetailAsync);
        public IMvxAsyncCommand RefreshCommand => new MvxAsyncCommand(async () => await Refresh().ConfigureAwait(false));

        public override void Prepare()
        {
            base.Prepare();

            // Only from this point does IsEmpty follow Items; before Prepare it keeps its default
            // of false.
            Items.CollectionChanged += OnItemsCollectionChanged;
        }

        public ObservableCollection<T> Items
        {
            get => items;
            set
            {
                items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public bool IsEmpty
        {
            get => isEmpty;
            set
            {
                isEmpty = value;
                RaisePropertyChanged(() => IsEmpty);
            }
        }

        public override async void ViewAppearing()
        {
            await Refresh().ConfigureAwait(false);
        }

        private async Task Refresh()
        {
            IsRefreshing = true;
            await GetItemsAsync().ConfigureAwait(false);
            IsRefreshing = false;
        }

        /// <summary>
        /// Reload triggered by a RefreshMessage; unlike Refresh it leaves IsRefreshing untouched,
        /// so no refresh indicator shows.
        /// </summary>
        private async void RefreshSilent(RefreshMessage message)
        {
            await GetItemsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reacts only to items whose exact runtime type is SensorSettingTeaserViewModel and which
        /// are editable, running that item's own command; any other item does nothing unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual async Task NavigateToDetailAsync(T item)
        {
            if (item.GetType() == typeof(SensorSettingTeaserViewModel))
            {
                if (item is SensorSettingTeaserViewModel temp)
                {
                    if (temp.IsEditable)
                    {
                        await item.NavigateToDetailCommand.ExecuteAsync().ConfigureAwait(false);
                    }
                }
                
            }
        }

        /// <summary>
        /// Replaces the contents instead of the collection, so bindings and the CollectionChanged
        /// handler stay attached. It runs on the main thread because callers continue off the UI
        /// context after ConfigureAwait(false). Each Clear and Add recomputes IsEmpty, so an empty
        /// listItems leaves it true.
        /// </summary>
        protected void UpdateItems(IEnumerable<T> listItems)
        {
            InvokeOnMainThread(() =>
            {
                Items.Clear();
                foreach (T t in listItems)
                {
                    Items.Add(t);
                }
            });
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsEmpty = !Items.Any();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            Items.CollectionChanged -= OnItemsCollectionChanged;
            Messenger.UnsubscribeIfSubscribed<RefreshMessage>(reloadSubscriptionToken);
        }
    }

    public abstract class BaseTeaserViewModel : BaseViewModel
    {
        private string title;

        protected BaseTeaserViewModel()
        {
            // Built once, so every binding to the item shares one command that calls the
            // subclass's NavigateToDetailAsync.
            NavigateToDetailCommand = new MvxAsyncCommand(NavigateToDetailAsync);
        }

        protected abstract Task NavigateToDetailAsync();

        public IMvxAsyncCommand NavigateToDetailCommand { get; }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }
    }
}
