using Talbevia.Bootstrapper.UI.Model;
using Xunit;

namespace Talbevia.Tests
{
    public class BundleTagsTests
    {
        [Fact]
        public void OnlyTagsNamingAModeTranslate()
        {
            // The settings page lists a package in Default mode only when one of its tags names the mode.
            var modes = BundleVariables.Bundles.Translate<InstallationBundleMode>(new[] { "DefaultSkip", "Default", "1", "Tupical" });
            Assert.Equal("Default,Tupical", string.Join(",", modes));
        }
    }
}
