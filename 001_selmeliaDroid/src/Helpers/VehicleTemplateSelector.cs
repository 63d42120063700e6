/*
 * Template selector that maps each item's runtime type to a layout resource id. That id also
 * serves as the view type, so GetItemLayoutId returns it unchanged.
 */
using System;
using System.Collections.Generic;
using selmelia.Core.ViewModels.Vehicle;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace selmelia.Droid.Helpers
{
    public class VehicleTemplateSelector : IMvxTemplateSelector
    {
        private readonly Dictionary<System.Type, int> _vehicleTypeMapping;

        public VehicleTemplateSelector()
        {
            _vehicleTypeMapping = new Dictionary<Type, int>()
            {
                {typeof(VehicleTeaserModel),Resource.Layout.cell_vehicle_list_teaser_horizontal_snappy  },
                {typeof(AddVehicleTeaserModel),Resource.Layout.cell_vehicle_list_add_vehicle_teaser_horizontal_snappy  }
            };
        }

        public int GetItemViewType(object forItemObject)
        {
            // The lookup uses the exact runtime type, so an item of any other type, including a
            // subclass, throws KeyNotFoundException.
            return _vehicleTypeMapping[forItemObject.GetType()];
        }

        public int GetItemLayoutId(int fromViewType)
        {
            // The view type already is the layout id, as set in GetItemViewType.
            return fromViewType;
        }

        public int ItemTemplateId { get; set; }
    }
}
