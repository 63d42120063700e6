/*
 * Holds the email and password sent to log a user in.
 */
namespace selmelia.Core.API.Models
{
    public class LoginRequest
    {
        public string Email { get; set; }

        public string Password { get; set; }
    }
}
