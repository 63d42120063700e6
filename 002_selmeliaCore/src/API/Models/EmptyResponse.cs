/*
 * Represents a response body with no fields, for calls that return nothing to read.
 */
namespace selmelia.Core.API.Models
{
    public class EmptyResponse
    {
    }
}
