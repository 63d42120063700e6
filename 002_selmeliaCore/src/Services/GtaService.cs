/*
 * Registers and unregisters the device's cloud-messaging registration token with the API. It also
 * checks for active alarms each time an AppOnActivatedMessage arrives on the main thread. When
 * alarms are active it shows a one-button confirmation alert, and after the alert is dismissed it
 * reports those alarms as confirmed. An Unauthorized reply to the confirmation hands control to
 * the account service's unauthenticated handling. Failures of the API token calls and of the alarm
 * check are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.API;
using selmelia.Core.API.Models;
using selmelia.Core.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Resources;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Services
{
	public class GtaService : IGtaService
	{
		
		private readonly IMvxLog _log;
		
		private readonly ISelmeliaApiService _apiService;
		
		private readonly IPlatformCloudMessagingService _platformCloudMessagingService;
		
		private readonly IAccountService _accountService;
		
		private readonly IAlertService _alertService;
		
		/// <summary>
		/// The token is kept in a field so the subscription stays alive. The MvvmCross messenger
		/// holds subscriptions weakly by default and drops them once the token is collected.
		/// </summary>
		private readonly MvxSubscriptionToken _becomeActiveToken;
		


		public GtaService(IMvxLogProvider logProvider, ISelmeliaApiService apiService, IPlatformCloudMessagingService platformCloudMessagingService, IAccountService accountService, IAlertService alertService,
			IMvxMessenger messenger)
		{
			_log = logProvider.GetLogFor<GtaService>();
			_apiService = apiService;
			_platformCloudMessagingService = platformCloudMessagingService;
			_accountService = accountService;
			_alertService = alertService;
			
			_becomeActiveToken = messenger.SubscribeOnMainThread<AppOnActivatedMessage>(HandleAppOnActivatedMessage);

		}
		
		public async Task UpdateRegistrationToken()
		{
			var token = await _platformCloudMessagingService.GetRegistrationToken();
			// Logs only whether a token exists, not the token value.
			_log.Info($"GetRegistrationToken for user (token present: {!string.IsNullOrEmpty(token)})");

			if (!string.IsNullOrEmpty(token))
			{
				try
				{
					await _apiService.RegisterFirebaseToken(token);
					_log.Info("Registered registration token for current user");
				}
				catch (Exception e)
				{
					_log.Error(e, "Update registration token failed");
				}
			}
		}

		public async Task UnregisterRegistrationToken()
		{
			var token = await _platformCloudMessagingService.GetRegistrationToken();
			// Without a token there is nothing to unregister, so the API is not called.
			if (string.IsNullOrEmpty(token))
			{
				return;
			}
			
			try
			{
				await _apiService.UnregisterFirebaseToken(token);
				_log.Info($"Unregistered registration token for current user");
			}
			catch (Exception e)
			{
				_log.Error(e, "Unregister registration token failed");
			}
		}


		private void HandleAppOnActivatedMessage(AppOnActivatedMessage message)
		{
			StartCheckActiveAlarms();
		}
		
		
		/// <summary>
		/// This is async void so the message handler can call it directly. The catch stops
		/// exceptions from escaping.
		/// </summary>
		public async void StartCheckActiveAlarms()
		{
			try
			{
				await CheckActiveAlarms();
			}
			catch (Exception e)
			{
				_log.Error(e, $"Failed to check active alarms with {e.Message}");
			}
		}

		private async Task CheckActiveAlarms()
		{
			var alarms = await _apiService.GetActiveAlarms();
			
			// An empty result logs zero and returns without showing an alert.
			if (!alarms.Any())
			{
				_log.Info("Checked alarms (0 alarms active)");
				return;
			}
			
			_log.Info($"Checked alarms ({alarms.Count} alarms active)");
			var alertActions = new List<AlertAction<bool>> {new AlertAction<bool>(Strings.AlertAlarmNotificationConfirmAction, AlertActionStyle.Default, true),};

			var alert = Alert<bool>.CreateAlert(Strings.AlertAlarmNotificationConfirmTitle,
				Strings.AlertAlarmNotificationConfirmMessage,
				null,
				alertActions);
			
			// The alarms are confirmed only after the user dismisses the alert; the alert's result
			// value is not used.
			await _alertService.Show(alert);
			
			// Holds 1 only for an Unauthorized RestClientException, so HandleUnauthenticated runs
			// after the catch blocks. Connection failures, timeouts and other errors are only
			// logged, and the alarms stay unconfirmed.
			var result = 0;
			try
			{
				await _apiService.ConfirmAlarms(alarms);
			}
			catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
			{
				//no connection, could not confirm
				App.Log.Error(ex, "Confirm alarm failed");
			}
			catch (RestClientException ex) when (ex.StatusCode == HttpStatusCode.Unauthorized) //Unauthorized
			{
				result = 1;
			}
			catch (Exception ex)
			{
				App.Log.Error(ex, $"Confirm alarm failed with {ex}");
			}

			switch (result)
			{
				case 1:
				{
					await _accountService.HandleUnauthenticated();
					break;
				}
			}
		}

	}
}
