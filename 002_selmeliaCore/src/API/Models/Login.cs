/*
 * Holds the user id and token returned by a login call.
 */
namespace selmelia.Core.API.Models
{
    public class Login
    {
        public string Id { get; set; }
        public string Token { get; set; }
    }
}
