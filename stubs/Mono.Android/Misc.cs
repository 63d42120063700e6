// Stand-in for Mono.Android's smaller namespaces (Util, Text, Webkit, Net, Media, Bluetooth, Locations, Provider, Database, InputMethodServices) and Android.Resource: plain declarations.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject { }
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1;
        public int HeightPixels { get; set; } = 1920;
        public int WidthPixels { get; set; } = 1080;
    }
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3 }
    public static class TypedValue
    {
        /// <summary>
        /// Every unit other than Px is scaled by Density in this stub, whereas Android scales Sp by
        /// the scaled density and Pt by the screen's dpi, so those two units can come out
        /// differently here than on a device.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit == ComplexUnitType.Px ? value : value * metrics.Density;
    }
}

namespace Android.Text
{
    [Flags] public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, NumberFlagDecimal = 8192, TextVariationPassword = 128 }
    public interface IEditable : IJavaObject { void Clear(); IEditable Delete(int st, int en); IEditable Insert(int where, string text); }
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text) => Text = text;
        public IEnumerable<char> Text { get; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string _value;
        protected Uri(string value) => _value = value;
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => _value;
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object { }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }
    public interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }
    public class WebView : Android.Widget.FrameLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        /// <summary>
        /// This stub only records the address and fetches or renders nothing, unlike Android's
        /// WebView, which loads the page.
        /// </summary>
        public virtual void LoadUrl(string url) => Url = url;
        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => Url = url;
        public void SetWebViewClient(WebViewClient client) { }
        public void ClearCache(bool includeDiskFiles) { }
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { }
        /// <summary>
        /// This always returns false here, whereas Android answers from the page history.
        /// </summary>
        public bool CanGoBack() => false;
        public bool CanGoForward() => false;
        public void GoBack() { }
        public void GoForward() { }
    }
    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        public WebViewClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) { }
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
    }
    public class SslErrorHandler : Java.Lang.Object { public void Cancel() { } public void Proceed() { } }
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        public void RemoveSessionCookie() { }
        public void RemoveAllCookie() { }
    }
    public class WebStorage : Java.Lang.Object
    {
        public static WebStorage Instance { get; } = new WebStorage();
        public void DeleteAllData() { }
    }
}

namespace Android.Media
{
    public enum Stream { VoiceCall = 0, System = 1, Ring = 2, Music = 3, Alarm = 4, Notification = 5 }
    public enum Adjust { Lower = -1, Same = 0, Raise = 1, Mute = -100, Unmute = 100 }
    public enum Mode { Normal = 0, Ringtone = 1, InCall = 2, InCommunication = 3 }
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }
    public enum AudioUsageKind { Unknown = 0, Media = 1, Alarm = 4, Notification = 5, NotificationEvent = 10 }
    public enum AudioContentType { Unknown = 0, Speech = 1, Music = 2, Movie = 3, Sonification = 4 }
    public enum MetadataKey { Duration = 9 }
    public class AudioManager : Java.Lang.Object
    {
        readonly Dictionary<Stream, bool> _muted = new Dictionary<Stream, bool>();
        public Mode Mode { get; set; }
        public bool BluetoothScoOn { get; set; }
        public bool SpeakerphoneOn { get; set; }
        public bool IsBluetoothScoAvailableOffCall => false;
        public void StartBluetoothSco() { }
        public void StopBluetoothSco() { }
        public bool IsStreamMute(Stream streamType) => _muted.TryGetValue(streamType, out var m) && m;
        public void SetStreamMute(Stream streamType, bool state) => _muted[streamType] = state;
        public void AdjustStreamVolume(Stream streamType, Adjust direction, int flags) { if (direction == Adjust.Mute || direction == Adjust.Unmute) _muted[streamType] = direction == Adjust.Mute; }
        /// <summary>
        /// This always returns 0 here, unlike Android, which gives the stream's current volume.
        /// </summary>
        public int GetStreamVolume(Stream streamType) => 0;
    }
    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder SetUsage(AudioUsageKind usage) => this;
            public Builder SetContentType(AudioContentType contentType) => this;
            public AudioAttributes Build() => new AudioAttributes();
        }
    }
    public class Ringtone : Java.Lang.Object
    {
        public bool IsPlaying { get; private set; }
        /// <summary>
        /// Play and Stop only flip IsPlaying in this stub and no sound plays, unlike Android's
        /// Ringtone.
        /// </summary>
        public void Play() => IsPlaying = true;
        public void Stop() => IsPlaying = false;
    }
    public class RingtoneManager : Java.Lang.Object
    {
        public RingtoneManager(Context context) { }
        public Android.Database.ICursor Cursor { get; } = new RingtoneCursor();
        // The installed ringtones: a few plain rows (_id, title, uri); one title twice, as a phone lists a ringtone kept in two places.
        sealed class RingtoneCursor : Java.Lang.Object, Android.Database.ICursor
        {
            static readonly string[] Titles = { "Alarm", "Beep", "Beep", "Chime", "Ring" };
            int _row = -1;
            public int Position => _row;
            public bool MoveToFirst() => (_row = 0) < Titles.Length;
            public bool MoveToNext() => ++_row < Titles.Length;
            public string[] GetColumnNames() => new[] { "_id", "title", "uri" };
            public int GetColumnIndex(string columnName) => Array.IndexOf(GetColumnNames(), columnName);
            public string GetString(int columnIndex) => columnIndex == 1 ? Titles[_row] : columnIndex == 2 ? "content://media/alarm/" + _row : _row.ToString();
        }
        public bool StopPreviousRingtone { get; set; }
        public void SetType(RingtoneType type) { }
        public Android.Net.Uri GetRingtoneUri(int position) => Android.Net.Uri.Parse("content://media/alarm/" + position);
        public Ringtone GetRingtone(int position) => new Ringtone();
        public void InvokeStopPreviousRingtone() { }
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
    public class MediaMetadataRetriever : Java.Lang.Object
    {
        public void SetDataSource(Context context, Android.Net.Uri uri) { }
        public string ExtractMetadata(MetadataKey keyCode) => "1000"; // every ringtone here lasts 1 s
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int Position { get; }
        bool MoveToFirst();
        bool MoveToNext();
        string[] GetColumnNames();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
    }
}

namespace Android.Bluetooth
{
    public enum ProfileType { Headset = 1, A2dp = 2 }
    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        /// <summary>
        /// This always reports Disconnected, unlike Android, which reports the profile's actual
        /// connection state.
        /// </summary>
        public ProfileState GetProfileConnectionState(ProfileType profile) => ProfileState.Disconnected;
        public bool StartDiscovery() => true;
        public bool CancelDiscovery() => true;
    }
    public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
    {
        public bool CreateBond() => true;
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        /// <summary>
        /// This is always true here, whatever the provider, unlike Android, which reports whether
        /// that provider is switched on.
        /// </summary>
        public bool IsProviderEnabled(string provider) => true;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public static class Global
        {
            /// <summary>
            /// This always returns def here, whereas Android returns the stored setting and falls
            /// back to def only when the setting is absent.
            /// </summary>
            public static int GetInt(ContentResolver cr, string name, int def) => def;
        }
    }
}

namespace Android.InputMethodServices
{
    public class KeyboardView : View
    {
        public KeyboardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public interface IOnKeyboardActionListener : IJavaObject
        {
            void OnKey(Keycode primaryCode, Keycode[] keyCodes);
            void OnPress(Keycode primaryCode);
            void OnRelease(Keycode primaryCode);
            void OnText(Java.Lang.ICharSequence text);
            void SwipeDown();
            void SwipeLeft();
            void SwipeRight();
            void SwipeUp();
        }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Style { public const int ThemeHolo = 16973931; }
        public static class Layout { public const int SimpleListItem1 = 17367043; }
        public static class Id { public const int Message = 16908299; }
    }
}
