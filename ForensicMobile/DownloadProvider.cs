using System;
using Xamarin.Forms;
using Forensic.Common;
using System.IO;

namespace ForensicMobile
{
    //Implements control on Xamarin Forms side but file load/save function are in the relative platform
    /// <summary>
    /// Downloads and saves documents through the platform provider
    /// </summary>
    public class DownloadProvider : IDisposable
    {
        private string downloadPath;
        public Forensic.Common.Documento File;
        public DownloadProvider(Forensic.Common.Documento documento)
        {
            // The provider is resolved from the platform and the download location is read once,
            // here.
            Provider = DependencyService.Get<IDownload>();
            downloadPath = Provider.GetDownloadLocation();
            File = documento;
        }

        public DownloadProvider(Forensic.Common.UserFile doc)
            : this(new Documento(doc))
        {
        }
        /// <summary>
        /// returns the platform provider
        /// </summary>
        public IDownload Provider{get;set;}

        public bool FileExists()
        {
            return Provider.FileExists(File);
        }

        /// <summary>
        /// Downloads and saves the file, rethrowing the provider's error on failure
        /// </summary>
        public void GetFile()
        {
            try
            {
                Exception error = null;
                int code = Provider.DownloadAndSave(File, out error);
                // Failure is a negative code; a negative code with no error object raises nothing.
                if (code < 0 && error != null)
                {
                    throw error;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Dispose()
        {
            // Later calls on this instance meet null references.
            File = null;
            Provider = null;
        }
    }
}
