/*
 * Stores a purchased document as a local file record, and converts back and forth with
 * DocumentoXAccount. Only the GUID as a string, title, dates, file name and price make the round
 * trip; the description and content fields are dropped. UIUserFile adds fixed display colours.
 */
using System;
using Xamarin.Forms;
namespace Forensic.Common
{
    public class UserFile
    {
        public UserFile()
        {
        }
        public UserFile(DocumentoXAccount doc)
        {
            // A null document leaves every field at its default.
            if (doc!=null)
            {

                // The GUID is kept as a string, and GetDocumento parses it back.
                guid = doc.DocGUID.ToString();
                Titolo = doc.Titolo;
                DataAcquisto = doc.DataAcquisto;
                DataDownload = doc.DataUDownload;
                FileName = doc.Nome;
                Importo = doc.Importo;
            }
        }
        /// <summary>
        /// Returns the storage table name for these records.
        /// </summary>
        public static string GetTableName()
        {
            return "UserFile";
        }
        public string guid { get; set; }

        public string FileName { get; set; }
        public string Titolo { get; set; }
        public DateTime? DataDownload { get; set; }
        public DateTime? DataAcquisto { get; set; }
        public decimal Importo { get; set; }

        public DocumentoXAccount GetDocumento()
        {
            var item = new DocumentoXAccount();
            // Guid.Parse throws if guid is null or malformed, for example on a record built from a
            // null document.
            item.DocGUID = System.Guid.Parse(guid);
            item.Titolo = Titolo;
            item.DataAcquisto = DataAcquisto;
            item.DataUDownload = DataDownload;
            // Always set to 1, which makes DisplayColor green for every rebuilt document.
            item.Id_Account = 1;
            item.Importo = Importo;
            item.Nome = FileName;
            return item;
        }
    }

    public class UIUserFile : UserFile
    {
        public UIUserFile()
        {
        }
        public UIUserFile(DocumentoXAccount doc): base(doc)
        {
        }

        public Color TextColor
        {
            get
            {
                return Color.White;
            }
        }

        public Color DetailColor
        {
            get
            {
                return Color.FromHex("AAAAAA");
            }
        }
    }
}
