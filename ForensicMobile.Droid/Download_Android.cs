/*
 * Downloads documents from the API into the app's Personal folder and opens them in an external
 * PDF viewer. TryGetDestination turns a document name into a full path and gates FileExists,
 * SaveFile and OpenFile, so a rejected name means the file is reported missing, not saved, or not
 * opened. DownloadAndSave fetches the bytes and hands them to SaveFile; both return 0 on success
 * and -1, with the exception in error, on failure.
 */
using System;
using Xamarin.Forms;
using ForensicMobile.Droid;
using System.IO;
using System.Net;
using Android.Widget;
using Android.Content;
using Android.Net;

[assembly: Dependency(typeof(ForensicMobile.Droid.Download_Android))]

namespace ForensicMobile.Droid
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Download_Android : IDownload
    {
        private string path = string.Empty;
        public Download_Android()
	    {
            path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
	    }

        public string GetDownloadLocation()
        {
            return path;
        }

        public bool FileExists(Forensic.Common.Documento file)
        {
            string destinationFile;
            if (!TryGetDestination(file.Nome, out destinationFile))
                return false;
            return File.Exists(destinationFile);
        }

        /// <summary>
        /// Accepts a name only if its resolved path sits directly in the base folder. Example:
        /// "a.pdf" becomes base/a.pdf and passes, while "../a.pdf" or "sub/a.pdf" resolve to
        /// another parent and fail; a null or empty name fails too. Trimming the trailing separator
        /// lets the base match GetDirectoryName, which returns none.
        /// </summary>
        private bool TryGetDestination(string name, out string destinationFile)
        {
            destinationFile = null;
            if (string.IsNullOrEmpty(name))
                return false;
            string baseFull = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(Path.Combine(baseFull, name));
            if (!string.Equals(Path.GetDirectoryName(full), baseFull, StringComparison.Ordinal))
                return false;
            destinationFile = full;
            return true;
        }

        public int DownloadAndSave(Forensic.Common.Documento file, out Exception error)
        {
            int saved = 0;
            error = null;
            try
            {
                // The token is URL-encoded because it travels in the query string; the document is
                // identified by its GUID.
                string URL = string.Format("{0}/{1}?token={2}&id={3}", Utils.GetApiBaseUrl(), ApiBaseCall.DOCUMENTS, WebUtility.UrlEncode(Utils.Token()), file.DocGUID.ToString());

                using (WebClient webClient = new WebClient())
                {
                    // DownloadData holds the whole body in memory before saving. SaveFile reports
                    // its own errors through error and its result, so the catch below only sees
                    // request failures.
                    byte[] data = webClient.DownloadData(URL);
                    saved = SaveFile(data, file, out error);
                }
            }
            catch (Exception ex)
            {
                error = ex;
                saved = -1;
            }

            return saved;
        }

        public int SaveFile(byte[] filestream, Forensic.Common.Documento file, out Exception error)
        {
            int saved = 0;
            error = null;
            try
            {
                string destinationFile;
                if (!TryGetDestination(file.Nome, out destinationFile))
                    throw new ArgumentException("Invalid file name");

                // An existing copy is removed first so the new bytes replace it entirely.
                if (File.Exists(destinationFile))
                    File.Delete(destinationFile);

                using (var stream = Forms.Context.OpenFileOutput(file.Nome, Android.Content.FileCreationMode.Private))
                {
                    stream.Write(filestream, 0, filestream.Length);
                    stream.Flush();
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                error = ex;
                saved = -1;
            }

            return saved;
        }

        public void OpenFile(Forensic.Common.Documento file)
        {
            // A rejected name returns quietly without opening anything.
            string destinationFile;
            if (!TryGetDestination(file.Nome, out destinationFile))
                return;

            // The file stays private: the viewer gets a content:// address and the right to read it.
            Android.Net.Uri uri = Android.Support.V4.Content.FileProvider.GetUriForFile(Forms.Context, Forms.Context.PackageName + ".fileprovider", new Java.IO.File(destinationFile));

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, "application/pdf");
            // GrantReadUriPermission lets the viewer read the content URI, and NewTask starts the
            // viewer in its own task.
            intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
            try
            {
                Forms.Context.StartActivity(intent);
            }
            catch (Exception)
            {
                // Only a failure to start the viewer lands here, for example when no app handles
                // PDF.
                Toast.MakeText(Forms.Context, "No application available to view PDF", ToastLength.Short).Show();
            }
        }
    }
}
