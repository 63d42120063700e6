// Stand-in for Firebase Cloud Messaging (Firebase.Messaging, Firebase.Iid): plain declarations; a caller acting as Firebase builds a message and hands it to a service.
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
        readonly Notification _notification;
        public RemoteMessage(Notification notification) => _notification = notification;
        public Notification GetNotification() => _notification;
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
