/*
 * Checks Tools' validators without a database. Each refused value changes one thing from a value
 * that passes, so each False isolates one rule.
 */
using Centurion_v1._0;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>The input rules LoginAttempt applies before it asks the sign-in service, and Tools' number helpers.</summary>
    public class LoginRulesTests
    {
        [Fact]
        public void UsernameTakesOnlyLettersAndDigits()
        {
            Assert.True(Tools.CheckUsernameValidity("admin2"));
            Assert.False(Tools.CheckUsernameValidity("ad min"));
            Assert.False(Tools.CheckUsernameValidity("admin';--"));
            // A non-ASCII letter is refused, so only A–Z, a–z and digits count.
            Assert.False(Tools.CheckUsernameValidity("žofie"));
        }

        [Fact]
        public void PasswordNeedsDigitLowerUpperAndSymbolWithoutTrailingSpace()
        {
            Assert.True(Tools.CheckPasswordValidity("Admin123!"));
            Assert.False(Tools.CheckPasswordValidity("admin123!"));
            Assert.False(Tools.CheckPasswordValidity("ADMIN123!"));
            Assert.False(Tools.CheckPasswordValidity("Adminxyz!"));
            Assert.False(Tools.CheckPasswordValidity("Admin1234"));
            // This is the passing password plus a trailing space, so the space alone makes it
            // fail.
            Assert.False(Tools.CheckPasswordValidity("Admin123! "));
        }

        [Fact]
        public void FirstDigitsRemovedFromALongNumberLeaveTheRest()
        {
            // 123456789012 is above Int32's range, so the helper must work on long; dropping one
            // leading digit leaves 23456789012.
            Assert.Equal(23456789012, Tools.RemoveFirstDigits(123456789012, 1));
        }
    }
}
