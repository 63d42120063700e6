/*
 * Event data carrying a single input string, set in the constructor and writable afterwards
 * through Input.
 */
using System;

namespace selmelia.Core.Events
{
    public class CustomEvent_BTEventArgs : EventArgs
    {
        private string input;

        public string Input
        {
            get => input;
            set => input = value;
        }

        public CustomEvent_BTEventArgs(string inputLine)
        {
            Input = inputLine;
        }
    }
}
