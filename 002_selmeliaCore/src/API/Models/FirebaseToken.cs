/*
 * Holds a single push registration token string sent to the API.
 */
namespace selmelia.Core.API.Models
{
    public class FirebaseToken
    {
        public string Token { get; set; }
    }
}
