/*
 * Holds customer account fields. Id_TipoTerzo starts at 1 and every string starts empty rather
 * than null, so callers can read them without null checks.
 */
namespace Forensic.Common
{
    public class Customer
    {
        public Customer()
        {
            Id_TipoTerzo = 1;
            Nome = string.Empty;
            Cognome = string.Empty;
            IndirizzoEmail = string.Empty;
            Password = string.Empty;
        }
        public int Id_TipoTerzo { get; set; }
        /// <summary>
        /// Left at zero until it is assigned.
        /// </summary>
        public long Id_Terzo { get; set; }
        public int Id_Account { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string IndirizzoEmail { get; set; }
        public string Password { get; set; }
    }
}
