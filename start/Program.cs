// The start: a console program that does Android's part for the app and no more. It creates the launcher activity
// (selmelia.Droid.Activities.SplashScreen) as Android would, whose OnCreate runs the real selmelia.Droid.Setup through the
// MvvmCross replacement's setup sequence, sets itself as the top activity and starts the app (IMvxAppStart); then it
// stays up while the app runs, until Ctrl+C or stdin closes. Screens shown are written as "[screen] Name".
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using selmelia.Droid.Activities;
using Xamarin.Essentials;

namespace selmelia.Start
{
    public static class Program
    {
        public static void Main()
        {
            Launch();
            using var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
        }

        /// <summary>Android's part: the Personal folder (where Store keeps the database) is the app's own folder, here the data
        /// folder (.NET takes Personal as $HOME/Documents); then the launcher activity is created.</summary>
        public static SplashScreen Launch()
        {
            var dataDir = FileSystem.AppDataDirectory;
            Environment.SetEnvironmentVariable("SELMELIA_DATA_DIR", dataDir);
            Environment.SetEnvironmentVariable("HOME", dataDir);
            Directory.CreateDirectory(Path.Combine(dataDir, "Documents"));
            var launcher = new SplashScreen();
            typeof(Android.App.Activity).GetMethod("OnCreate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(launcher, new object[] { (Android.OS.Bundle)null });
            return launcher;
        }
    }
}
