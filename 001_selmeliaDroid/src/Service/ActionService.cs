/*
 * Sends an email through whichever Android app the user picks, with optional file attachments.
 * Each attachment is copied into the app's own external Downloads folder and exposed as a
 * FileProvider content URI. Read and write access to each URI is granted to every activity that
 * can handle the intent. The chooser is started from the current top activity. All failures are
 * logged and swallowed, so callers get no error signal.
 */
using selmelia.Core;
using selmelia.Core.Contracts;

using AndroidX.Core.Content;

using MvvmCross.Logging;
using MvvmCross.Platforms.Android;

using System;
using System.Collections.Generic;
using System.IO;

using Android.Content;
using Android.OS;

using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
using Application = Android.App.Application;
using ShareContent = selmelia.Core.Model.ShareContent;
using Java.IO;
using Context = Android.Content.Context;

namespace selmelia.Droid.Service
{
    public class ActionService : IActionService
    {
        #region Fields

        /// <summary>
        /// Read on each call to SendEmail, which uses the activity to start the chooser and as the
        /// context for FileProvider and the permission grants.
        /// </summary>
        private readonly IMvxAndroidCurrentTopActivity _currentTopActivity;
        /// <summary>
        /// GetUriForFile needs a provider registered under this authority; for a package named a.b
        /// it is a.b.fileprovider.
        /// </summary>
        private readonly string _fileProviderAuthority = Application.Context.PackageName + ".fileprovider";

        private IMvxLog _log;

        #endregion

        #region Public methods

        public ActionService(IMvxLogProvider logProvider, IMvxAndroidCurrentTopActivity currentTopActivity)
        {
            _currentTopActivity = currentTopActivity;
            _log = logProvider.GetLogFor<ActionService>();
        }

        public void SendEmail(string to, string subject, string body, List<ShareContent> attachments)
        {
            // Any failure, including one that happens before attachments are handled, is logged at
            // Info level and the method returns normally.
            try
            {
                var activity = _currentTopActivity.Activity;
                List<IParcelable> uriList = new List<IParcelable>();
                // The multiple-send action is used so the stream extra can carry a list of URIs
                // instead of a single one.
                var email = new Intent(Intent.ActionSendMultiple);
                // Lets the app that receives the intent read the content URIs attached below.
                email.AddFlags(ActivityFlags.GrantReadUriPermission);
                email.SetType("message/rfc822");

                // https://developer.xamarin.com/api/type/Android.Content.Intent/
                // https://developer.xamarin.com/recipes/android/other_ux/email/send_an_email/

                email.PutExtra(Intent.ExtraEmail, new[] { to });
                email.PutExtra(Intent.ExtraSubject, subject);
                email.PutExtra(Intent.ExtraText, body);

                // Because of the null-conditional operator, a null list yields a null Count and
                // the comparison is false, so null and empty lists both skip attachments and set
                // no stream extra.
                if (attachments?.Count > 0)
                {
                    _log.Trace("Sending Email with {0} attachments", attachments.Count);
                    // Every send reuses this folder, so copies from earlier sends stay there.
                    var directory = Application.Context.GetExternalFilesDir(Environment.DirectoryDownloads);
                    _log.Trace("Outgoing files folder: {0}", directory.Path);
                    if (!directory.Exists())
                    {
                        _log.Trace("Folder for outgoing files doesn't exist. Creating folder.");
                        directory.Mkdir();
                    }
                    foreach (var attachment in attachments)
                    {
                        _log.Trace("Email attachment: {0}", attachment.File.Path);

                        // This inner try lets a single failing attachment be logged and skipped
                        // while the others are still attached.
                        try
                        {
                            // https://developer.android.com/training/secure-file-sharing/setup-sharing#DefineFileProvider
                            // https://forums.xamarin.com/discussion/69494/acessing-files-in-android-10-throwing-filenotfoundexception-open-failed-eacces-permission-denied
                            var copy = new Java.IO.File(directory, attachment.Name);
                            _log.Trace("Copying attachment to folder for sending: {0}", copy.Path);
                            // If the file already exists, this creates nothing and the write below
                            // replaces its contents. Two attachments with the same Name therefore
                            // end up as one file, and both URIs point at the later content.
                            copy.CreateNewFile();
                            // The whole source file is held in memory before it is written to the
                            // copy.
                            var bytes = System.IO.File.ReadAllBytes(attachment.File.Path);
                            System.IO.File.WriteAllBytes(copy.AbsolutePath, bytes);
                            // The receiver gets a content URI for the copy, never the original
                            // path.
                            var uriForFile = FileProvider.GetUriForFile(activity, _fileProviderAuthority, copy);
                            _log.Trace("FileProvider uri for attachment: {0}", uriForFile);

                            // Each URI gets its own grants as soon as it is created, before it is
                            // added to the list.
                            GrantUriPermissionsForIntent(activity, email, uriForFile);

                            uriList.Add(uriForFile);
                        }
                        catch (Exception x)
                        {
                            _log.InfoException("GetUriForFile failed for file {0}", x, attachment.File.Path);
                        }
                    }

                    // Only attachments that were copied successfully are included; if every copy
                    // failed, the list is empty.
                    email.PutParcelableArrayListExtra(Intent.ExtraStream, uriList);
                }

                _log.Trace("StartActivity for sending message");
                activity.StartActivity(Intent.CreateChooser(email, "Send mail..."));
            }
            catch (Exception x)
            {
                _log.InfoException("Sending email failed ", x);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Granting permission to all possible receivers of our intent.
        /// <para>see: https://forums.xamarin.com/discussion/105032/send-gmail-pdf-attachment-with-fileprovider</para>
        /// </summary>
        private void GrantUriPermissionsForIntent(Context context, Intent intent, Uri uri)
        {
            // Only activities matching the default category are queried, and each one's package is
            // granted read and write access to the URI.
            foreach (var resolveInfo in context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly))
            {
                var packageName = resolveInfo.ActivityInfo.PackageName;
                context.GrantUriPermission(packageName, uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
            }
        }

        #endregion
    }
}
