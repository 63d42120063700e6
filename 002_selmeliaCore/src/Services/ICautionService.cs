/*
 * Raises an alarm for a sensor type and a caution kind.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;

namespace selmelia.Core.Services
{
    public interface ICautionService
    {
        void MakeAlarm(SensorTypeOption sensorType, CautionOption caution);
    }
}
