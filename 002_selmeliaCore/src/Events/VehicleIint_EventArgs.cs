/*
 * Event data bundling three string values for stroke, comb and cylinder, passed together in
 * constructor order and each exposed as a read-write property.
 */
using System;

namespace selmelia.Core.Events
{
    public class VehicleIint_EventArgs : EventArgs
    {
        private string strokeValue;
        private string combValue;
        private string cylinderValue;

        /// <summary>
        /// All three parameters are strings, so swapping two arguments compiles without error and
        /// stores the values under the wrong properties.
        /// </summary>
        public VehicleIint_EventArgs(string strokeValue, string combValue, string cylinderValue)
        {
            StrokeValue = strokeValue;
            CombValue = combValue;
            CylinderValue = cylinderValue;
        }

        public string StrokeValue
        {
            get => strokeValue;
            set => strokeValue = value;
        }

        public string CombValue
        {
            get => combValue;
            set => combValue = value;
        }

        public string CylinderValue
        {
            get => cylinderValue;
            set => cylinderValue = value;
        }
    }
}
