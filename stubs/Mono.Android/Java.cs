// Stand-in for Mono.Android's Java.* bindings and Android.Runtime: plain declarations, no Java VM behind them.
using System;
using Android.Runtime;

namespace Android.Runtime
{
    /// <summary>
    /// Mirrors Java and Android runtime types as managed classes that compute locally.
    /// </summary>
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;
        public RegisterAttribute(string name, string signature, string connector) => Name = name;
        public string Name { get; }
    }
    public static class Extensions { public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => (T)instance; }
    [AttributeUsage(AttributeTargets.All)] public sealed class GeneratedEnumAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class PreserveAttribute : Attribute { public bool AllMembers { get; set; } }
}

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) => Handle = handle;
        public IntPtr Handle { get; }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public virtual string ToString(bool _) => ToString();
    }
    public interface ICharSequence { }
    public class String : Object, ICharSequence
    {
        public String(string value) => Value = value;
        public string Value { get; }
        public override string ToString() => Value;
    }
    public interface IRunnable : IJavaObject { void Run(); }
    public class Throwable : System.Exception { public Throwable() { } public Throwable(string message) : base(message) { } }
    public class Exception : Throwable { public Exception() { } public Exception(string message) : base(message) { } }
    public class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string message) : base(message) { } }
    public sealed class Integer : Object
    {
        public Integer(int value) => Value = value;
        public int Value { get; }
        public static int ParseInt(string s) => int.Parse(s);
        public static Integer ValueOf(int i) => new Integer(i);
        public static Integer ValueOf(string s) => new Integer(int.Parse(s));
    }
    public sealed class Character : Object { public static string ToString(char c) => c.ToString(); }
    public sealed class Math : Object
    {
        public static long Round(double a) => (long)System.Math.Floor(a + 0.5);
        public static int Round(float a) => (int)System.Math.Floor(a + 0.5f);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;
        public File(File dir, string name) => Path = System.IO.Path.Combine(dir?.Path ?? "", name);
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        /// <summary>
        /// Creates nothing and gives false, unlike Java, which creates an absent file and gives
        /// true.
        /// </summary>
        public bool CreateNewFile() => false;
        /// <summary>
        /// Also creates missing parent folders and gives true for an existing folder, unlike Java's
        /// mkdir.
        /// </summary>
        public bool Mkdir() => System.IO.Directory.CreateDirectory(Path) != null;
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        /// <summary>
        /// Time stays 0, while Java's no-argument Date takes the current time.
        /// </summary>
        public Date() { }
        public Date(long time) => Time = time;
        public long Time { get; set; }
    }
}
