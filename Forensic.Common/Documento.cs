/*
 * Describes a document with its title, content bytes and price, plus display values for the UI.
 * ImportoText turns the price into a label, and the colour properties give fixed text colours.
 */
using Xamarin.Forms;
using System.Globalization;

namespace Forensic.Common
{
    public class Documento
    {
        public Documento() { }
        /// <summary>
        /// Copies only price, file name and title, so DocGUID stays Guid.Empty and the content
        /// fields stay unset.
        /// </summary>
        public Documento(UserFile file)
        {
            Importo = file.Importo;
            Nome = file.FileName;
            Titolo = file.Titolo;
        }
        public string Descrizione { get; set; }
        public System.Guid DocGUID { get; set; }
        public string Nome { get; set; }
        public string Titolo { get; set; }
        public byte[] Filestream { get; set; }
        public string ContentType { get; set; }
        public int ContentLength { get; set; }
        public decimal Importo { get; set; }
        public string ImportoText
        {
            get
            {
                string importo = string.Empty;

                // Zero or negative prices are both shown as "Free".
                if (Importo <= 0)
                {
                    importo = "Free";
                }
                else
                {
                    // Formats with the current culture's currency pattern, then swaps any "$" for
                    // "€ ". For example, 12.5 under en-US gives "$12.50" and then "€ 12.50". Other
                    // cultures' symbols pass through unchanged.
                    importo = string.Format(CultureInfo.CurrentCulture, "{0:C}", Importo).Replace("$", "€ ");
                }
                return importo;
            }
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
