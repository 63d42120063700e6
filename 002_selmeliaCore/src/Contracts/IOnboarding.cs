/*
 * Declares the onboarding flow as a chain of Finish steps, each taking the view model of the step
 * just done and that step's outcome, such as a connected box, a login result or a chosen vehicle.
 * StartOnboard begins the flow, NeedStartOnboarding reports whether it is needed and IsOnboarding
 * is a settable flag. The flow ends through FinishSuccessfullyOnboarding or the asynchronous
 * demo-mode finish.
 */
using System.Threading.Tasks;
using selmelia.Core.Bluetooth;
using selmelia.Core.ViewModels;
using selmelia.Data.Entities;

namespace selmelia.Core.Contracts
{
    public interface IOnboarding
    {
        bool NeedStartOnboarding { get; }

        bool IsOnboarding { get; set; }

        void StartOnboard();

        void FinishWelcome(IBaseViewModel viewModel);

        /// <summary>
        /// isNew is true when the user starts with the box, false when the account is restored.
        /// </summary>
        void FinishBluetoothBoxStart(IBaseViewModel viewModel, bool isNew = true);

        void FinishBluetoothBoxConnect(IBaseViewModel viewModel, BluetoothBox result);

        void FinishLoginDecision(IBaseViewModel viewModel, bool hasLogin);

        void FinishLogin(IBaseViewModel viewModel, bool isSuccessfully);

        void FinishVehicleRequiredSetup(IBaseViewModel viewModel, Vehicle vehicle);

        void FinishVehicles(IBaseViewModel viewModel, int? selectedVehicleId);

        void FinishSuccessfullyOnboarding(IBaseViewModel viewModel);

        Task FinishOnboardWithDemoMode();
    }
}
