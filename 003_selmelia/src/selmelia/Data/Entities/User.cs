/*
 * User record with a name, an email address and an API token.
 */
using selmelia.Data.Entities.Bases;

namespace selmelia.Data.Entities
{
    public class User : BaseEntity
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string ApiToken { get; set; }
    }
}
