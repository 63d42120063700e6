/*
 * Supplies the Firebase instance ID token, wrapped in an already completed task; the token is read
 * synchronously.
 */
using Firebase.Iid;
using selmelia.Core.Services;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace selmelia.Droid.Service
{
    public class PlatformCloudMessagingService : IPlatformCloudMessagingService
    {
        public Task<string> GetRegistrationToken()
        {
            return Task.FromResult(FirebaseInstanceId.Instance.Token);
        }
    }
}
