/*
 * Declares the platform service that shows alerts and toasts, posts local notifications and plays
 * notification sounds. Show returns the chosen action's result as a task and accepts a
 * cancellation token. Sounds are looked up by key or picked from the available list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace selmelia.Core.Alerts.Contracts
{
    public interface IAlertService
    {
        bool IsAlertShown();

        Task<TResult> Show<TResult>(Alert<TResult> alert, CancellationToken token = default(CancellationToken));

        void ShowToast(string text);

        NotificationSound NotificationSoundForKeyOrDefault(string key);

        List<NotificationSound> AvailableNotificationSounds();

        Task PlaySound(NotificationSound sound);

        void StopSound();

        void ShowLocalNotification(
            string title,
            string message,
            NotificationSound sound);

        Task<bool> StartCheckPermission();
    }
}
