/*
 * Flags whether a vehicle teaser shows a demo vehicle.
 */
namespace selmelia.Core.ViewModels.Vehicle
{
    public interface IVehicleTeaserModel
    {
        bool IsDemo { get; set; }
    }
}
