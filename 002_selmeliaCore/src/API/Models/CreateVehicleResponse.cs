/*
 * Carries the integer id returned after a vehicle is created.
 */
namespace selmelia.Core.API.Models
{
    public class CreateVehicleResponse
    {
        public int Id { get; set; }
    }
}
