/*
 * Checks that path keys compare executable paths without regard to letter case, tell different
 * files apart, and keep the path exactly as given.
 */
using System.IO;
using Xunit;

namespace torneTec.Common.Configuration.Tests
{
    public class ExecutablePathKeyTests
    {
        [Fact]
        public void KeysAreEqualOnlyForTheSamePath()
        {
            string folder = Path.GetTempPath();
            ExecutablePathKey key = new ExecutablePathKey(Path.Combine(folder, "App.exe"));

            // App.exe and app.exe are equal.
            Assert.True(key.Equals(new ExecutablePathKey(Path.Combine(folder, "app.exe"))));
            Assert.False(key.Equals(new ExecutablePathKey(Path.Combine(folder, "other.exe"))));
            Assert.Equal("app.exe", new ExecutablePathKey("app.exe").ExecutablePath);
        }
    }
}
