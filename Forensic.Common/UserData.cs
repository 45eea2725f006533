/*
 * Holds the locally stored user profile and token.
 */
namespace Forensic.Common
{
    /// <summary>
    /// Values are 0, 1 and 2, and they are kept in UserData.Stato as an int.
    /// </summary>
    public enum UserStato
    {
        NuovoAccount,
        Registrato,
        Attivo
    }

    public class UserData
    {
        public UserData()
        {
            // A new record starts as NuovoAccount, which is 0.
            Stato = (int)UserStato.NuovoAccount;
        }

        /// <summary>
        /// Returns the storage table name for this record.
        /// </summary>
        public static string GetTableName()
        {
            return "UserData";
        }
        public int Id
        {
            get;set;
        }
        public string Nome
        {
            get;
            set;
        }

        public string Cognome
        {
            get;
            set;
        }
        public string Token
        {
            get;
            set;
        }
        public int Stato
        {
            get;
            set;
        }
    }
}
