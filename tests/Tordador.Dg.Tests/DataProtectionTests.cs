/*
 * Round-trips a password through DataProtection.Protect and Unprotect, and checks that the stored
 * form is uppercase hex.
 */
using Tordador.Dg.Cfg;
using Xunit;

namespace Tordador.Dg.Tests
{
    public class DataProtectionTests
    {
        [Fact]
        public void RememberedPasswordComesBack()
        {
            string stored = DataProtection.Protect("s3cr'et");

            Assert.Matches("^[0-9A-F]+$", stored);
            Assert.Equal("s3cr'et", DataProtection.Unprotect(stored));
        }

        [Fact]
        public void DamagedTextGivesEmptyString()
        {
            string stored = DataProtection.Protect("secret");

            // Dropping the first character damages the stored text, and Unprotect must then return
            // string.Empty instead of throwing.
            Assert.Equal(string.Empty, DataProtection.Unprotect(stored.Substring(1)));
        }
    }
}
