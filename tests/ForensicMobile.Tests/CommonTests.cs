/*
 * Checks the shared helpers directly, without the app running: the codes from GeneraPassword, the
 * Encrypt and Decrypt round trip, and how Documento formats Importo.
 */
using System;
using System.Globalization;
using System.Linq;
using Forensic.Common;
using Xunit;

namespace ForensicMobile.Tests
{
    public class CommonTests
    {
        const string Alphabet = "ABCDEFGHILMNOPQRSTUVZXYJKW0123456789abcdefghilmnopqrstuvzxyjkw";

        [Fact]
        public void GeneratedCodesAreEightCharactersOfTheAlphabetAndVary()
        {
            var codes = Enumerable.Range(0, 20).Select(i => PasswordProvider.GeneraPassword()).ToList();
            Assert.All(codes, c => Assert.True(c.Length == 8 && c.All(Alphabet.Contains), c));
            // Twenty draws must give at least two different codes, so a generator that returns a
            // fixed value fails here.
            Assert.True(codes.Distinct().Count() > 1);
        }

        [Fact]
        public void EncryptHidesTheCodeAndDecryptGivesItBack()
        {
            string code = PasswordProvider.GeneraPassword();
            string sent = PasswordProvider.Encrypt(code);
            Assert.NotEqual(code, sent);
            // An eight-character code must encrypt to 16 bytes after Base64 decoding. The longer
            // text with accented letters checks that decryption also works past one block.
            Assert.Equal(16, Convert.FromBase64String(sent).Length);
            Assert.Equal(code, PasswordProvider.Decrypt(sent));
            Assert.Equal("àè long text over one block", PasswordProvider.Decrypt(PasswordProvider.Encrypt("àè long text over one block")));
        }

        [Fact]
        public void ImportoTextIsFreeAtZeroOrBelowElseTheAmountInEuro()
        {
            // The culture is fixed so that 12.5 must print with a dot and two decimals after the
            // euro sign.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal("Free", new Documento { Importo = 0 }.ImportoText);
            Assert.Equal("Free", new Documento { Importo = -1 }.ImportoText);
            Assert.Equal("€ 12.50", new Documento { Importo = 12.5m }.ImportoText);
        }
    }
}
