/*
 * Messenger message carrying a nullable SensorTypeOption, so subscribers must handle a message
 * whose SensorType is null.
 */
using selmelia.Contracts.Enums;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.Messages
{
    public class SelmeliaBoxSensorConfigChangedMessage : MvxMessage
    {
        public SelmeliaBoxSensorConfigChangedMessage(object sender, SensorTypeOption? sensorType) : base(sender)
        {
            SensorType = sensorType;
        }

        public SensorTypeOption? SensorType { get; }
    }
}
