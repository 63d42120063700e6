/*
 * Teaser item holding only a demo flag, sharing IVehicleTeaserModel with vehicle teasers.
 */
using selmelia.Core.Model;

namespace selmelia.Core.ViewModels.Vehicle
{
    public class AddVehicleTeaserModel : BaseModel, IVehicleTeaserModel
    {
        public bool IsDemo { get; set; }
    }
}
