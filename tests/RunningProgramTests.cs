/*
 * Runs the library against the real test process. A shared fixture writes a fallback configuration
 * beside the library assembly, creates the global folder for a fresh GUID, and makes the first
 * parameterless accessor. The tests check paths derived from the product name and GUID, that an
 * executable's own file wins over the fallback, and when folders are created.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace torneTec.Common.Configuration.Tests
{
    /// <summary>
    /// Writes the fallback configuration beside the library before the first default accessor of
    /// the process is made, so that accessor, which the settings classes use, is valid.
    /// </summary>
    public class RunningProgramFixture : IDisposable
    {
        public readonly string LibraryFolder = Path.GetDirectoryName(typeof(EnvironmentAccessor).Assembly.Location);
        public readonly string Guid = System.Guid.NewGuid().ToString();
        public readonly EnvironmentAccessor Default;

        public RunningProgramFixture()
        {
            TestFiles.CreateGlobalFolder(Guid);
            // On Linux the fallback name has the lower-case folder part.
            TestFiles.WriteConfiguration(LibraryFolder, "tornetec", "RunningProduct", Guid);
            // Built after both files are written, and the first test expects the static default to
            // be this very instance.
            Default = new EnvironmentAccessor();
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(LibraryFolder, "tornetec.Configuration.xml"));
            Directory.Delete(Path.Combine(LibraryFolder, "tornetec"), true);
            // Both data roots hold a shared tornetec folder, so only this run's GUID subfolder is
            // removed.
            Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "tornetec", Guid), true);
            Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tornetec", Guid), true);
        }
    }

    /// <summary>
    /// xUnit makes one fixture for all tests in this collection and runs them one after another, so
    /// they share Default and its files.
    /// </summary>
    [CollectionDefinition("Running program")]
    public class RunningProgramCollection : ICollectionFixture<RunningProgramFixture>
    {
    }

    [Collection("Running program")]
    public class RunningProgramTests
    {
        private readonly RunningProgramFixture fixture;

        public RunningProgramTests(RunningProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void DefaultAccessorFindsTheRunningProgramsConfiguration()
        {
            EnvironmentAccessor fallback = fixture.Default;
            Assert.True(fallback.IsConfigurationValidEx());
            Assert.Same(fallback, EnvironmentAccessor.GetDefaultEnvironmentAccessor());
            // Under Mono the running program is the test host that mono runs.
            Assert.StartsWith("testhost", fallback.ExecutableName);
            Assert.EndsWith(".exe", fallback.ExecutableName);
            Assert.Equal("RunningProduct", fallback.ProductName);
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The settings path is local data, tornetec, the GUID, then the lower-cased product
            // name, so RunningProduct gives runningproduct.
            Assert.Equal(Path.Combine(local, "tornetec", fixture.Guid, "runningproduct"), fallback.ApplicationSettingsPath);
            Assert.Equal(Path.Combine(common, "tornetec", fixture.Guid, "log"), fallback.LogPath);
            // The expected TempPath is the temp folder plus runningproduct- and eight lower-case
            // letters or digits, such as runningproduct-3f9a0c2b.
            Assert.Matches("^" + Regex.Escape(Path.Combine(Path.GetTempPath(), "runningproduct-")) + "[a-z0-9]{8}$", fallback.TempPath);

            // <exe>.Configuration.xml beside the library comes before the fallback.
            string name = Path.GetFileNameWithoutExtension(fallback.ExecutableName);
            // For testhost.exe this writes testhost.Configuration.xml, which a new accessor reads
            // instead of tornetec.Configuration.xml.
            TestFiles.WriteConfiguration(fixture.LibraryFolder, name, "OwnProduct", fixture.Guid);
            try
            {
                Assert.Equal("OwnProduct", new EnvironmentAccessor().ProductName);
            }
            finally
            {
                // Removed even when the assertion fails, so later accessors find the fallback
                // product again.
                File.Delete(Path.Combine(fixture.LibraryFolder, name + ".Configuration.xml"));
                Directory.Delete(Path.Combine(fixture.LibraryFolder, name), true);
            }
        }

        [Fact]
        public void FoldersAreCreatedOnlyWhenAutomaticAndTempFolderLazily()
        {
            // Both deletes need the folders to exist; the later checks then start with neither
            // folder present.
            Directory.Delete(fixture.Default.ApplicationSettingsPath, true);
            Directory.Delete(fixture.Default.TempPath, true);

            // With false, neither folder is created, not even when TempPath is read.
            EnvironmentAccessor manual = new EnvironmentAccessor(false);
            Assert.False(Directory.Exists(manual.ApplicationSettingsPath));
            Assert.False(Directory.Exists(manual.TempPath));

            EnvironmentAccessor automatic = new EnvironmentAccessor(true);
            Assert.True(Directory.Exists(automatic.ApplicationSettingsPath));
            // Reading TempPath in the assertion makes the folder again, so an automatic accessor
            // creates it on read, not only in the constructor.
            Directory.Delete(automatic.TempPath, true);
            Assert.True(Directory.Exists(automatic.TempPath));
        }
    }
}
