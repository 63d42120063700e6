using System;
using selmelia.Contracts.Enums;
using selmelia.Data.Entities;
using Entities = selmelia.Data.Entities;

namespace selmelia.Core.Model.Sensor
{
    public class UserSensor
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Type of the sensor.
        /// </summary>
        public SensorTypeOption SensorType { get; set; }

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the min value.
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// Gets or sets the yellow range.
        /// </summary>
        public double YellowRange { get; set; }

        /// <summary>
        /// Gets or sets the caution max.
        /// </summary>
        public double CautionMax { get; set; }

        /// <summary>
        /// Gets or sets the caution min.
        /// </summary>
        public double CautionMin { get; set; }

        /// <summary>
        /// Gets or sets the name of the Sensor named by user.        
        /// </summary>
        public string SensorNamedByUser { get; set; }
        /// <summary>
        /// New instance of <see cref=" T:selmelia.Core.Model.Sensor.UserSensor"/>.
        /// </summary>
        /// <param name="sensor">Sensor.</param>
        public UserSensor(Entities.Sensor sensor)
        {
            // A copy of the entity's user-editable values. Changes here do not reach the entity
            // until MapValuesTo is called.
            Id = sensor.Id;
            SensorType = sensor.SensorType;
            MinValue = sensor.MinValue;
            MaxValue = sensor.MaxValue;
            YellowRange = sensor.YellowRange;
            CautionMin = sensor.CautionMin;
            CautionMax = sensor.CautionMax;
            SensorNamedByUser = sensor.SensorNamedByUser;
        }

        /// <summary>
        /// Maps the values to sensor.
        /// </summary>
        /// <param name="sensor">Sensor.</param>
        public void MapValuesTo(Entities.Sensor sensor)
        {
            // Every editable field is overwritten, including SensorType, and the update time is
            // stamped in UTC.
            sensor.SensorType = SensorType;
            sensor.MinValue = MinValue;
            sensor.MaxValue = MaxValue;
            sensor.YellowRange = YellowRange;
            sensor.CautionMin = CautionMin;
            sensor.CautionMax = CautionMax;
            sensor.SensorNamedByUser = SensorNamedByUser;
            // Converting local time to UTC gives the same instant as DateTime.UtcNow.
            sensor.UpdatedAt = DateTime.Now.ToUniversalTime();
        }
    }
}
