/*
 * Raises a warning for a sensor value that is too high or too low. In the background it may post a
 * local notification. In the foreground it shows an alert while a loop plays vibration and sound
 * until the alert is dismissed. Each of the two alert kinds has its own CancellationTokenSource. A
 * non-null source marks that kind of alert as open and makes further requests of the same kind
 * return at once. Cancelling the source ends the matching PlayCaution loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.Resources;
using selmelia.Contracts.Enums;


using Vibration = Xamarin.Essentials.Vibration;
namespace selmelia.Core.Services
{
	public class CautionService : ICautionService
	{
		
		private readonly IAlertService _alertService;
		
		private readonly IDeviceService _deviceService;
		
		private CancellationTokenSource _internalVoltageAlertTokenSource;
		
		private CancellationTokenSource _cautionAlertTokenSource;
		
		
		
		public CautionService(IAlertService alertService, IDeviceService deviceService)
		{
			_alertService = alertService;
			_deviceService = deviceService;
		}


		/// <summary>
		/// In the background only the PushWarning setting decides, and no vibration or sound loop
		/// starts. In the foreground, InternalVoltage takes its own alert path whatever the caution
		/// value is.
		/// </summary>
		public async void MakeAlarm(SensorTypeOption sensorType, CautionOption caution)
		{
			if (_deviceService.IsInBackground)
			{
				var notificationSound = Helpers.Settings.SelectedNotificationSound;
				if (Helpers.Settings.PushWarning)
				{
					_alertService.ShowLocalNotification(title: Strings.CautionServiceAttentionTitle, 
						message: string.Format(
							caution == CautionOption.TooHigh ? Strings.CautionServiceTooHighAttentionMessage : Strings.CautionServiceTooLowAttentionMessage, 
							sensorType.ToDisplayString()),
						sound: _alertService.NotificationSoundForKeyOrDefault(notificationSound));
				}
			}
			else
			{
				if (sensorType == SensorTypeOption.InternalVoltage)
				{
					await ShowInternalVoltageAlarm();
					return;
				}

				await ShowCautionAlert(sensorType, caution);
			}
		}
		
		private async Task ShowInternalVoltageAlarm()
		{
			//only one alert is possible
			if (_internalVoltageAlertTokenSource != null)
			{
				return;
			}
		  
			_internalVoltageAlertTokenSource = new CancellationTokenSource();
			
			// This call is not awaited, so the loop runs alongside the alert and stops once the
			// token is cancelled after the alert closes.
			PlayCaution(_internalVoltageAlertTokenSource.Token);
			var alert = Alert.CreateInfoAlert(Strings.AlertInternalVoltage, string.Empty);
			await _alertService.Show(alert);
			
			_internalVoltageAlertTokenSource.Cancel();
			_internalVoltageAlertTokenSource = null;
		}
		
		private async Task ShowCautionAlert(SensorTypeOption sensorType, CautionOption caution)
		{
			//only one alert is possible
			if (_cautionAlertTokenSource != null)
			{
				return;
			}
		  
			_cautionAlertTokenSource = new CancellationTokenSource();
			PlayCaution(_cautionAlertTokenSource.Token);

			// With VisualWarning off no alert is awaited, so the source is cancelled at once. The
			// loop then ends after at most one round of vibration and sound.
			bool visualWarning = Helpers.Settings.VisualWarning;
			if (visualWarning)
			{
				var title = Strings.CautionAlertTitle;
				var message = string.Format(Strings.CautionAlertMessage,
					sensorType.ToDisplayString(),
					caution.ToDisplayString());

				var alert = Alert.CreateInfoAlert(title: title, message: message);
				await _alertService.Show(alert);
			}

			_cautionAlertTokenSource.Cancel();
			_cautionAlertTokenSource = null;
		}
		
		/// <summary>
		/// Each round rereads the Vibration, Sound and selected-sound settings, so changes apply
		/// from the next round. A round with sound is the sound plus 500 ms; a round without sound
		/// is a 2 s pause. A cancellation during or after the delay surfaces as
		/// OperationCanceledException, which stops any playing sound and leaves the loop.
		/// </summary>
		private async void PlayCaution(CancellationToken token)
		{
			while (true)
			{
				bool checkVibration = Helpers.Settings.Vibration;
				if (checkVibration)
				{
					Vibration.Vibrate();
				}

				bool isSound = Helpers.Settings.Sound;
				try
				{
					if (isSound)
					{
						string selectedInAppSound = Helpers.Settings.SelectedInAppSound;
						await _alertService.PlaySound(_alertService.NotificationSoundForKeyOrDefault(selectedInAppSound));
						await Task.Delay(TimeSpan.FromMilliseconds(500), token);
					}
					else
					{
						await Task.Delay(TimeSpan.FromSeconds(2), token);
					}

					// Catches a cancellation that arrives after the delay has completed but before
					// the next round begins.
					token.ThrowIfCancellationRequested();
				}
				catch (OperationCanceledException)
				{
					_alertService.StopSound();
					break;
				}
			}
		}
	  }
}
