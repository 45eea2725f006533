using System;
using Xamarin.Forms;


namespace Forensic.Common
{
    /// <summary>
    /// Adds an account link and dates to a document. DisplayColor shows green once Id_Account is
    /// positive.
    /// </summary>
    public class DocumentoXAccount:Documento
    {
        public int Id_Account;
        public DocumentoXAccount()
        {
        }
        public Color DisplayColor
        {
            // UserFile.GetDocumento sets Id_Account to 1, so documents rebuilt from stored files
            // show green.
            get { return Id_Account > 0 ? Color.Green : Color.White; }

        }
        public DateTime? DataAcquisto { get; set; }
        public DateTime? DataUDownload { get; set; }
    }
}
