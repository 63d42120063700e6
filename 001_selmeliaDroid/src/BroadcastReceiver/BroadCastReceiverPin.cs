/*
 * Broadcast receiver that takes the Bluetooth device named in each broadcast's intent and asks it
 * to bond. It first opens a one-second discovery window, blocking the receiving thread for that
 * time, and then calls CreateBond.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using selmelia.Contracts;
using System.Threading;

namespace selmelia.Droid.BroadcastReceiver
{
    [Android.Content.BroadcastReceiver(Enabled = true)]
    public class BroadCastReceiverPin : Android.Content.BroadcastReceiver
    {
        public BroadCastReceiverPin()
        { }

        public BroadCastReceiverPin(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public override void OnReceive(Context context, Intent intent)
        {
            // The device is read from the standard device extra; an intent without that extra
            // gives a null device, and CreateBond then throws.
            BluetoothDevice device = (BluetoothDevice)intent.GetParcelableExtra("android.bluetooth.device.extra.DEVICE");

            //we need to discover the device so that createBond doesnt fail.
            BluetoothAdapter.DefaultAdapter.StartDiscovery();

            Thread.Sleep(1000);

            //No need to discovery anymore.
            BluetoothAdapter.DefaultAdapter.CancelDiscovery();

            device.CreateBond();
        }
    }
}
