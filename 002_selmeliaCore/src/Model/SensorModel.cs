using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Extensions;

namespace selmelia.Core.Model
{
    /// <summary>
    /// SensorModel.
    /// </summary>
    public class SensorModel
    {
        /// <summary>
        /// Initializes a new instance of the  <see cref="T:selmelia.Core.Model.SensorModel"/> class.
        /// </summary>
        /// <param name="sensor">Sensor.</param>
        public SensorModel(ISensor sensor)
        { 
            _sensor = sensor;
        }

        /// <summary>
        /// Gets the status color code: 0 = Grey, 1 = NotOK, 2 = Critical, 3 = Simulation, 4 = OK.
        /// </summary>
        /// <value>The status color.</value>
        public int StatusColorCode
        {
            get
            {
                // This always returns 4, so SensorStatusColor always gives the OK green.
                return 4;
            }
        }



        /// <summary>
        /// Gets the color of the sensor status.
        /// </summary>
        /// <value>The color of the sensor status.</value>
       
        public Color SensorStatusColor
        {
            get
            {
                // Any code outside 0 to 4 falls back to grey.
                switch (StatusColorCode)
                {
                    case 0:
                        return Color.Grey;
                    case 1:
                        return Color.CautionAreaNearMax;
                    case 2:
                        return Color.CautionAreaMax;
                    case 3:
                        return Color.LightColor;                        
                    case 4:
                        return Color.SensorStatusOK;
                    default:
                        return Color.Grey;
                }
            }
        }
        
        /// <summary>
        /// A null sensor gives an empty name instead of throwing.
        /// </summary>
        public string Name => _sensor?.SensorType.ToDisplayString() ?? string.Empty;

        private readonly ISensor _sensor;

    }
}
