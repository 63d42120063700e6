/*
 * Holds the token sent to the API when logging out.
 */
namespace selmelia.Core.API.Models
{
    public class LogoutRequest
    {
        public string Token { get; set; }
    }
}
