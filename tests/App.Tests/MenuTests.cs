using Xunit;

namespace App.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartShowsSettings()
        {
            Harness.Fresh();
            string output = Harness.Run("show");
            Assert.StartsWith("Panel: SettingsInnerPanel", output);
        }
    }
}
