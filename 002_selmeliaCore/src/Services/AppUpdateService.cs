/*
 * Checks whether the installed build is older than the minimum build the API reports for this
 * device's platform. If it is, and the store can be opened, it asks the user whether to open the
 * app's store page. StartCheckAppVersionAndShowUpdateHint is the entry point that callers do not
 * await: it awaits the check and logs any exception. GetMinBuild turns any API failure into null,
 * and a null minimum ends the check quietly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using MvvmCross.Logging;
namespace selmelia.Core.Services
{
	public class AppUpdateService : IAppUpdateService
	{
		
		private readonly IMvxLog _log;
		
		private readonly ISelmeliaApiService _selmeliaApiService;
		
		private readonly IDeviceService _deviceService;
		
		private readonly IAlertService _alertService;
		
		
		
		public AppUpdateService(IMvxLogProvider logProvider, ISelmeliaApiService selmeliaApiService, IDeviceService deviceService, IAlertService alertService)
		{
			_log = logProvider.GetLogFor<AppUpdateService>();
			_selmeliaApiService = selmeliaApiService;
			_deviceService = deviceService;
			_alertService = alertService;
		}


		/// <summary>
		/// This is async void so callers need not await it. The try/catch is what stops an
		/// exception from escaping onto the synchronization context.
		/// </summary>
		public async void StartCheckAppVersionAndShowUpdateHint()
		{
			try
			{
				await CheckAppVersionAndShowUpdateHint();
			}
			catch (Exception e)
			{
				_log.Error(e, "CheckAppVersionAndShowUpdateHint failed");
			}
		}
		
		private async Task CheckAppVersionAndShowUpdateHint()
		{
			int? minBuild = await GetMinBuild();
			int currentBuild = _deviceService.CurrentBuild;
			_log.Trace($"Current build is {currentBuild} (vs. minBuild={minBuild})");
			
			// Example: with minBuild 120 and currentBuild 118 the code goes on to the hint. With
			// minBuild 118, 100 or null it returns here.
			if (minBuild is null || minBuild <= currentBuild)
			{
				return;
			}
			
			if (!_deviceService.CanShowAppInStore)
			{
				return;
			}
			
			var alert = Alert<bool>.CreateAlert(Strings.AppVersionCheckUpdateHintTitle,
				Strings.AppVersionCheckUpdateHintMessage,
				null,
				new List<AlertAction<bool>>
				{
					new AlertAction<bool>(Strings.AppVersionCheckUpdateHintCancel, AlertActionStyle.Cancel, false),
					new AlertAction<bool>(Strings.AppVersionCheckUpdateHintShow, AlertActionStyle.Default, true)
				});
			
			// Resolves to the value of the tapped action, which is true only for the show action.
			bool showInStore = await _alertService.Show(alert);
			if (showInStore)
			{
				_deviceService.ShowAppInStore();
			}
		}
		
		private async Task<int?> GetMinBuild()
		{
			try
			{
				var appVersions = await _selmeliaApiService.GetAppVersions().ConfigureAwait(false);
				// First throws when no entry matches the platform. The catch below turns that,
				// like any API error, into null.
				return appVersions.First(v => v.Os == _deviceService.Platform).Build;
			}
			catch (Exception e)
			{
				_log.Error(e, "Failed to get api version");
				return null;
			}
		}
	}
}
