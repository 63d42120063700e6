/*
 * Event data carrying one picker value as a string, set in the constructor and writable afterwards
 * through NPickerValue.
 */
using System;

namespace selmelia.Core.Events
{
    public class NPicker_EventArgs : EventArgs
    {
        private string nPickerValue;

        public NPicker_EventArgs(string nPickerValue)
        {
            NPickerValue = nPickerValue;
        }

        public string NPickerValue
        {
            get => nPickerValue;
            set => nPickerValue = value;
        }
    }
}
