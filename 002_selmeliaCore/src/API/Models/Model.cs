/*
 * Describes a vehicle model by its name alone.
 */
namespace selmelia.Core.API.Models
{
    public class Model
    {
        public string Name { get; set; }
    }
}
