// Stand-in for Firebase Cloud Messaging (Firebase.Messaging, Firebase.Iid): plain declarations; no message ever arrives.
using System;
using Android.Runtime;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public FirebaseMessagingService() { }
        protected FirebaseMessagingService(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
    public class RemoteMessage : Java.Lang.Object
    {
        public Notification GetNotification() => null;
        public class Notification : Java.Lang.Object
        {
            public string Title { get; set; }
            public string Body { get; set; }
            public string Tag { get; set; }
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get; set; }
    }
}
