using selmelia.Contracts.Enums;
using System.Collections.Generic;

namespace selmelia.Core.Model.Sensor
{
    /// <summary>
    /// A sensor identified by id. SensorId is -1 and IsAvailable is false until a device reports
    /// it.
    /// </summary>
    public class IdSensor : IIdValueSensor
    {
        /// <summary>
        /// Gets or sets the sensor id.
        /// </summary>
        public int SensorId { get; set; }

        /// <summary>
        /// Gets or sets the type of the Sensor.
        /// </summary>
        public SensorTypeOption SensorType { get; set; }

        /// <summary>
        /// Gets or sets the is available.
        /// </summary>
        public bool IsAvailable { get; set; }

        /// <summary>
        /// Gets or sets the start position in characteristic.
        /// </summary>
        public int StartPositionInCharacteristic { get; set; }

        /// <summary>
        /// Gets or sets the sensors.
        /// </summary>
        public List<SensorTypeOption> Sensors { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public IdSensor(SensorTypeOption sensorIdType, 
                        int startPos,
                        List<SensorTypeOption> sensorTypesToAdd)
        {
            // -1 marks an id that has not been assigned yet.
            SensorId = -1;
            SensorType = sensorIdType;
            IsAvailable = false;
            StartPositionInCharacteristic = startPos;
            // The list is stored by reference, so later changes the caller makes to it are seen
            // here.
            Sensors = sensorTypesToAdd;
        }
    }

}
