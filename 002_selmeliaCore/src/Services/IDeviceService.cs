/*
 * Exposes platform details such as build, version, log folder and background state, plus actions
 * for the store page, push and location permission and bottom navigation visibility.
 */
using System;
using System.Threading.Tasks;
using selmelia.Core.API.Models;

namespace selmelia.Core.Services
{
    public interface IDeviceService
    {
        Platform Platform { get; }
        Version CurrentBsVersion { get; }
        bool IsInBackground { get; }
        int CurrentBuild { get; }
        string Version { get; }
        string LogsFolderPath { get; }
        bool CanShowAppInStore { get; }

        void ShowAppInStore();

        Task<bool> IsPushGranted();

        Task<bool> TryActivatePush();

        bool IsMainLocationPermissionEnabled();

        void ShowBottomNavigation(bool visible);
    }
}
