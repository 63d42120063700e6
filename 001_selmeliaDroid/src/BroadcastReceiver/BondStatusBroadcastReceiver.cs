/*
 * Raises BondStateChanged once for every broadcast it receives.
 */
using System;
using Android.Content;
using Plugin.BLE.Abstractions.EventArgs;

namespace selmelia.Droid.BroadcastReceiver
{
    /// <summary>
    /// Passes each bond-state broadcast on to the BondStateChanged handlers.
    /// </summary>
    [Android.Content.BroadcastReceiver(Enabled = true)]
    public class BondStatusBroadcastReceiver : Android.Content.BroadcastReceiver
    {
        public event EventHandler<DeviceBondStateChangedEventArgs> BondStateChanged;

        public override void OnReceive(Context context, Intent intent)
        {
            // The intent isn't read, so handlers get event args with nothing set from the
            // broadcast.
            BondStateChanged?.Invoke(this, new DeviceBondStateChangedEventArgs());
        }
    }
}
