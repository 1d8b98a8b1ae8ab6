using Talbevia.Common.Security;
using Xunit;

namespace Talbevia.Tests
{
    public class PasswordTests
    {
        [Fact]
        public void SamePasswordComparesEqual()
        {
            Assert.Equal(Password.Create("secret"), Password.Create("secret"));
            // Comparison is case-sensitive.
            Assert.True(Password.Create("secret") != Password.Create("Secret"));
            // A string converts to a Password implicitly.
            Password typed = "secret";
            Assert.True(typed == Password.Create("secret"));
        }

        [Fact]
        public void HashRoundTripKeepsThePassword()
        {
            var password = Password.Create("secret");
            Assert.Equal(64, password.Hash.Length);
            // CreateFromHash rebuilds an equal password, including Empty.
            Assert.Equal(password, Password.CreateFromHash(password.Hash));
            Assert.Equal(Password.Empty, Password.CreateFromHash(Password.Empty.Hash));
            Assert.NotEqual(Password.Empty, password);
        }
    }
}
