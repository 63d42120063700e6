/*
 * Drives onboarding as one async sequence. Each step navigates to a screen and then awaits a
 * TaskCompletionSource, which the screen's view model completes by calling the matching Finish
 * method. The flow runs welcome, box start, then either box connection or account recovery, an
 * optional login with vehicle sync, vehicle creation or selection, box initialization, and a
 * success screen before the main view. With no box and no recovery, or with no vehicle, it ends in
 * demo mode. StartOnboard repeats the sequence while Onboard returns false, which happens only
 * when a recovery login is skipped. Each Finish method records the calling view model, which is
 * later passed to box initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Bluetooth;
using selmelia.Core.Contracts;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Settings = selmelia.Core.Helpers.Settings;
namespace selmelia.Core.Services
{
	public class Onboarding : IOnboarding
	{
		
		private readonly IMvxLog _log;
		
		private readonly IMvxNavigationService _navigationService;
		
		private readonly ISelmeliaBoxService _selmeliaBoxService;
		
		private readonly IDbContextScopeFactory _scopeFactory;
		
		private readonly IVehicleDataRepository _vehicleDataRepository;
		
		private readonly ISetupService _setupService;
		
		private TaskCompletionSource<bool> _welcomeCompletionSource;
		
		private TaskCompletionSource<bool> _bluetoothBoxStartCompletionSource;
		
		private TaskCompletionSource<BluetoothBox> _bluetoothBoxConnectCompletionSource;
		
		private TaskCompletionSource<bool> _loginDecisionCompletionSource;
		
		private TaskCompletionSource<bool> _loginCompletionSource;
		
		private TaskCompletionSource<Vehicle> _vehicleRequiredSetupCompletionSource;
		
		private TaskCompletionSource<int?> _vehiclesCompletionSource;
		
		private TaskCompletionSource<bool> _successfullyOnboardingCompletionSource;
		
		private TaskCompletionSource<bool> _recoverAccountCompletionSource;
		
		private IBaseViewModel _lastViewModel;
		
		private bool _isRecovery;
		
		private bool _showWelcomeView = true;

		
		
		
		public Onboarding(IMvxLogProvider logProvider, IMvxNavigationService navigationService, ISelmeliaBoxService selmeliaBoxService, IDbContextScopeFactory scopeFactory, IVehicleDataRepository vehicleDataRepository,
			ISetupService setupService)
		{
			_log = logProvider.GetLogFor<Onboarding>();
			_navigationService = navigationService;
			_selmeliaBoxService = selmeliaBoxService;
			_scopeFactory = scopeFactory;
			_vehicleDataRepository = vehicleDataRepository;
			_setupService = setupService;
		}
		
		
		/// <summary>
		/// Onboarding is needed as long as no current vehicle id is stored; Onboard stores one once
		/// a vehicle is chosen.
		/// </summary>
		public bool NeedStartOnboarding => Helpers.Settings.CurrentVehicleId == null;
		
		
		public bool IsOnboarding { get; set; }


		/// <summary>
		/// The loop reruns the flow after a skipped recovery login. An exception ends it and is
		/// logged.
		/// </summary>
		public async void StartOnboard()
		{
			try
			{
				IsOnboarding = true;
				var success = await Onboard();
				while (!success)
				{
					success = await Onboard();
				}

				IsOnboarding = false;
			}
			catch (Exception e)
			{
				_log.Error(e, "Onboard failed");
			}
		}
		
		private async Task<bool> Onboard()
		{
			if (_showWelcomeView)
			{
				await ShowWelcome();
			}
			// Cleared after the first pass, so a rerun after a skipped recovery login starts at
			// the box start screen. It is set back to true once a pass reaches the vehicle choice.
			_showWelcomeView = false;

			var bluetoothBox = await ConnectToBox();
			// ConnectToBox completes _recoverAccountCompletionSource before it returns, so this
			// await does not block. A null box with recovery false means the connect screen
			// returned no box. A null box with recovery true is the recovery path.
			if (bluetoothBox == null && !await _recoverAccountCompletionSource.Task)
			{
				await FinishOnboardWithDemoMode();
				return true;
			}

			// Removes every stored vehicle except the demo one, and saves, before any login or
			// sync.
			using (var scope = _scopeFactory.Create())
			{
				//cleanup all vehicles except the demo vehicle
				_vehicleDataRepository.CleanupAllVehiclesExceptDemoVehicle();
				await scope.SaveChangesAsync();
			}

			List<Vehicle> vehicles = null;
			if (await _recoverAccountCompletionSource.Task)
			{
				vehicles = await LoginAndSyncVehicles();
				// A skipped recovery login returns false, so StartOnboard reruns the flow from the
				// box start screen.
				if (LoginSkipped)
				{
					return false;
				}
				
				// A recovering pass initializes through auto start instead of with a box, because
				// bluetoothBox is null on this path.
				_isRecovery = true;
			}
			else if (await ShouldShowLogin())
			{
				vehicles = await LoginAndSyncVehicles();
			}
			
			// Demo vehicles are not offered for selection
			vehicles = vehicles?
				.Where(v => !v.IsDemoEntry)
				.ToList();
			
			// Example: no vehicles left after filtering creates a default vehicle, exactly one
			// vehicle is used directly, and three open the selection screen. A null from creation
			// or selection falls back to demo mode.
			int? vehicleId;
			if (vehicles == null || !vehicles.Any())
			{
				vehicleId = (await CreateNewVehicle())?.Id;
			}
			else if (vehicles.Count == 1)
			{
				vehicleId = vehicles.First().Id;
			}
			else
			{
				vehicleId = await SelectVehicle();
			}

			_showWelcomeView = true;
			if (vehicleId == null)
			{
				await FinishOnboardWithDemoMode();
				return true;
			}

			Settings.CurrentVehicleId = vehicleId;
			
			if (_isRecovery)
			{
				await _selmeliaBoxService.InitializeAutoStart();
			}
			else
			{
				await _selmeliaBoxService.InitializeWithBox(_lastViewModel, bluetoothBox, vehicleId.Value);
			}

			await ShowSuccessfullyOnboarding();
			await _navigationService.Navigate<MainViewModel>();
			return true;
		}

		private async Task ShowWelcome()
		{
			await _navigationService.Navigate<WelcomeViewModel>();
			await WaitForFinishWelcome();
		}

		private async Task WaitForFinishWelcome()
		{
			_welcomeCompletionSource = new TaskCompletionSource<bool>();
			await _welcomeCompletionSource.Task;
		}

		/// <summary>
		/// Throws if no welcome wait has been started. A second call leaves the first result in
		/// place, because TrySetResult ignores it.
		/// </summary>
		public void FinishWelcome(IBaseViewModel viewModel)
		{
			if (_welcomeCompletionSource == null)
			{
				throw new Exception("Not waiting for welcome");
			}

			_lastViewModel = viewModel;
			_welcomeCompletionSource.TrySetResult(true);
		}

		private async Task<BluetoothBox> ConnectToBox()
		{
			await _navigationService.Navigate<BluetoothBoxStartViewModel>();
			_bluetoothBoxStartCompletionSource = new TaskCompletionSource<bool>();

			// Created here and completed on both paths before this method returns, so Onboard's
			// later awaits on it read a finished result.
			_recoverAccountCompletionSource = new TaskCompletionSource<bool>();
			
			// true starts setup of a new box, false starts account recovery.
			var isNew = await _bluetoothBoxStartCompletionSource.Task;
			if (!isNew)
			{
				_recoverAccountCompletionSource.TrySetResult(true);
				return null;
			}
			
			_recoverAccountCompletionSource.TrySetResult(false);
			
			await _navigationService.Navigate<BluetoothBoxConnectViewModel>();
			_bluetoothBoxConnectCompletionSource = new TaskCompletionSource<BluetoothBox>();
			
			
			// A null result means no box was connected, and Onboard then ends in demo mode.
			return await _bluetoothBoxConnectCompletionSource.Task;
		}

		public void FinishBluetoothBoxStart(IBaseViewModel viewModel, bool isNew)
		{
			if (_bluetoothBoxStartCompletionSource == null)
			{
				throw new Exception("Not waiting for bluetooth box connect");
			}
			_lastViewModel = viewModel;
			_bluetoothBoxStartCompletionSource.TrySetResult(isNew);
		}

		public void FinishBluetoothBoxConnect(IBaseViewModel viewModel, BluetoothBox result)
		{
			if (_bluetoothBoxConnectCompletionSource == null)
			{
				throw new Exception("Not waiting for bluetooth box connect");
			}
			_lastViewModel = viewModel;
			_bluetoothBoxConnectCompletionSource.TrySetResult(result);
		}

		public async Task<bool> ShouldShowLogin()
		{
			await _navigationService.Navigate<OnboardingLoginDecisionViewModel>();
			_loginDecisionCompletionSource = new TaskCompletionSource<bool>();
			return await _loginDecisionCompletionSource.Task;
		}
		
		public void FinishLoginDecision(IBaseViewModel viewModel, bool hasLogin)
		{
			if (_loginDecisionCompletionSource == null)
			{
				throw new Exception("Not waiting for login decision");
			}
			_lastViewModel = viewModel;
			_loginDecisionCompletionSource.TrySetResult(hasLogin);
		}
		
		private bool LoginSkipped { get; set; }
		
		/// <summary>
		/// Waits for FinishLogin and then lists the stored vehicles without demo entries, whether
		/// or not the login succeeded.
		/// </summary>
		private async Task<List<Vehicle>> LoginAndSyncVehicles()
		{
			await _navigationService.Navigate<LoginViewModel>();
			_loginCompletionSource = new TaskCompletionSource<bool>();
			
			// Login Result isn't used. If we allow vehicle sync without login, we could use it. It is saved in LoginSkipped
			await _loginCompletionSource.Task;

			using (var scope = _scopeFactory.CreateReadOnly())
			{
				var list = await _vehicleDataRepository.ListVehiclesAsync(includeDemoEntries: false);
				return list;
			}
		}

		public void FinishLogin(IBaseViewModel viewModel, bool isSuccessfully)
		{
			if (_loginCompletionSource == null)
			{
				throw new Exception("Not waiting for login");                
			}
			
			// Onboard reads this only on the recovery path.
			LoginSkipped = !isSuccessfully;
			
			_lastViewModel = viewModel;
			_loginCompletionSource.TrySetResult(isSuccessfully);
		}

		private async Task<int?> SelectVehicle()
		{
			// ShowDemoVehicle set to false keeps the demo vehicle out of the selection screen.
			var parameters = new VehiclesNavigationParameter { ShowDemoVehicle = false };
			await _navigationService.Navigate<VehiclesViewModel, VehiclesNavigationParameter>(parameters);
			_vehiclesCompletionSource = new TaskCompletionSource<int?>();
			
			return await _vehiclesCompletionSource.Task;
		}

		public void FinishVehicles(IBaseViewModel viewModel, int? selectedVehicleId)
		{
			if (_vehiclesCompletionSource == null)
			{
				throw new Exception("Not waiting for bluetooth box connect");
			}
			_lastViewModel = viewModel;
			_vehiclesCompletionSource.TrySetResult(selectedVehicleId);
		}

		private async Task<Vehicle> CreateNewVehicle()
		{
			// A default vehicle is stored first and its id is passed to the setup screen. The
			// vehicle given to FinishVehicleRequiredSetup, which may be null, becomes the result.
			int vehicleId = await _setupService.AddDefaultVehicle();
			await _navigationService.Navigate<VehicleRequiredSetupViewModel, int>(vehicleId);
			_vehicleRequiredSetupCompletionSource = new TaskCompletionSource<Vehicle>();
			return await _vehicleRequiredSetupCompletionSource.Task;
		}

		public void FinishVehicleRequiredSetup(IBaseViewModel viewModel, Vehicle vehicle)
		{
			if (_vehicleRequiredSetupCompletionSource == null)
			{
				throw new Exception("Not waiting for vehicle required setup");
			}
			_lastViewModel = viewModel;
			_vehicleRequiredSetupCompletionSource.TrySetResult(vehicle);
		}


		/// <summary>
		/// Onboard calls this when there is no box and no recovery, or when no vehicle id results.
		/// </summary>
		public async Task FinishOnboardWithDemoMode()
		{
			await _selmeliaBoxService.InitializeWithDemoVehicle();
			await _navigationService.Navigate<MainViewModel>();
		}

		private async Task ShowSuccessfullyOnboarding()
		{
			await _navigationService.Navigate<SuccessfullyOnboardingViewModel>();
			_successfullyOnboardingCompletionSource = new TaskCompletionSource<bool>();
			//ignore the result
			await _successfullyOnboardingCompletionSource.Task;
		}

		/// <summary>
		/// Like the other Finish methods, this throws if its wait was never started and records the
		/// calling view model before completing the wait.
		/// </summary>
		public void FinishSuccessfullyOnboarding(IBaseViewModel viewModel)
		{
			if (_successfullyOnboardingCompletionSource == null)
			{
				throw new Exception("Not waiting for success");
			}
			_lastViewModel = viewModel;
			_successfullyOnboardingCompletionSource.TrySetResult(true);
		}
	}
}
