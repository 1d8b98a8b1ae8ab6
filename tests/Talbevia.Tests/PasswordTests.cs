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
        }
    }
}
