/*
 * Backs the map tab by choosing between an online and an offline map model and keeping the chosen
 * one up to date. The online model is used only when the API session is authenticated, no box is
 * connected and demo mode is off; otherwise the offline model is used. The choice is re-evaluated
 * on first initialization and on box, sensor config and user update messages. It is also
 * re-evaluated ten seconds after the current box reports a disconnect. The offline model's
 * UpdateData flag follows whether the view is visible.
 */
using System;
using System.Threading.Tasks;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model;
using selmelia.Core.Services;
using MvvmCross;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels
{
    public class MapViewModel : TabViewModel
    {
        private readonly ISelmeliaApiService _apiService;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAlertService _alertService;

        private MvxSubscriptionToken _selmeliaBoxSensorConfigChangedToken;
        private MvxSubscriptionToken _selmeliaBoxIsConnectedChangedToken;
        private MvxSubscriptionToken _selmeliaBoxChangedToken;
        private MvxSubscriptionToken _userUpdatedToken;

        /// <summary>
        /// Holds whichever model is active. The two typed views below cast it and give null for
        /// whichever type is not active.
        /// </summary>
        private IMapModel _mapModel;

        /// <summary>
        /// Tracks visibility so that a newly created offline model starts with UpdateData matching
        /// whether the tab is shown.
        /// </summary>
        private bool _isVisible = false;

        public MapViewModel(IMvxMessenger messenger, ISelmeliaApiService apiService, ISelmeliaBoxService selmeliaBoxService, IAlertService alertService)
        {
            _apiService = apiService;
            _selmeliaBoxService = selmeliaBoxService;
            _alertService = alertService;

            _selmeliaBoxChangedToken = messenger.SubscribeOnMainThread<SelmeliaBoxChangedMessage>(OnSelmeliaBoxChanged);
            _selmeliaBoxSensorConfigChangedToken = messenger.SubscribeOnMainThread<SelmeliaBoxSensorConfigChangedMessage>(OnSelmeliaBoxSensorConfigChanged);
            _selmeliaBoxIsConnectedChangedToken = messenger.SubscribeOnMainThread<SelmeliaBoxIsConnectedChangedMessage>(OnSelmeliaBoxIsConnectedChanged);
            _userUpdatedToken = messenger.SubscribeOnMainThread<UserUpdatedMessage>(OnUserUpdated);

            TabId = "map";
        }

        public IMapModel MapModel
        {
            get => _mapModel;
            set
            {
                if (SetProperty(ref _mapModel, value))
                {
                    RaisePropertyChanged(() => OnlineMapModel);
                    RaisePropertyChanged(() => OfflineMapModel);
                }
            }
        }

        public OnlineMapModel OnlineMapModel { get => MapModel as OnlineMapModel; }
        public OfflineMapModel OfflineMapModel { get => MapModel as OfflineMapModel; }


        public override async Task InitializeFirstTime()
        {
            await base.InitializeFirstTime();
            UpdateMapModel();
        }


        public override void ViewAppearing()
        {
            base.ViewAppearing();
            _isVisible = true;

            // When the online model is active, OfflineMapModel is null and nothing is toggled.
            if (OfflineMapModel != null) OfflineMapModel.UpdateData = true;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            _isVisible = false;

            if (OfflineMapModel != null) OfflineMapModel.UpdateData = false;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            // Dropping these token references lets the messenger remove those two subscriptions.
            _selmeliaBoxSensorConfigChangedToken = null;
            _selmeliaBoxIsConnectedChangedToken = null;
        }

        private async void StartDelayedUpdateMapModel()
        {
            // Waits ten seconds before re-evaluating; the method is async void, so the message
            // handler returns immediately.
            await Task.Delay(TimeSpan.FromSeconds(10));
            UpdateMapModel();
        }

        private void UpdateMapModel()
        {
            if (_apiService.IsAuthenticated && !(_selmeliaBoxService.CurrentBox?.IsConnected ?? false) && !_selmeliaBoxService.IsDemoMode)
            {
                // An existing model of the right type is reused rather than recreated, and Update
                // runs on every call either way.
                if((MapModel is OnlineMapModel) == false)
                {
                    MapModel = Mvx.IoCProvider.IoCConstruct<OnlineMapModel>();
                }
                MapModel.Update();
            }
            else
            {
                if ((MapModel is OfflineMapModel) == false)
                {
                    MapModel = Mvx.IoCProvider.IoCConstruct<OfflineMapModel>();
                }
                // Applied on every call, so a freshly created offline model matches the current
                // visibility.
                OfflineMapModel.UpdateData = _isVisible;
                MapModel.Update();
            }
        }

        private void OnSelmeliaBoxChanged(SelmeliaBoxChangedMessage message)
        {
            UpdateMapModel();
        }

        private void OnSelmeliaBoxSensorConfigChanged(SelmeliaBoxSensorConfigChangedMessage obj)
        {
            UpdateMapModel();
        }

        private void OnSelmeliaBoxIsConnectedChanged(SelmeliaBoxIsConnectedChangedMessage obj)
        {
            // Only a current box that reports a disconnect schedules the delayed update. With no
            // current box the comparison is false and nothing happens.
            if(_selmeliaBoxService.CurrentBox?.IsConnected == false)
            {
                StartDelayedUpdateMapModel();
            }
        }

        private void OnUserUpdated(UserUpdatedMessage obj)
        {
            UpdateMapModel();
        }
    }
}
