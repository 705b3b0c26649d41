/*
 * Builds throwaway installations on disk, each named by a new GUID, and checks what an
 * EnvironmentAccessor built for their executable path reports: names, versions, folders,
 * extensions, tool version, help location, recorded errors, and typed user and global settings.
 * xUnit builds a fresh instance for each test, so each test gets its own directory, GUID and
 * global folder. Dispose removes these along with the per-GUID local application data folder. The
 * culture and registry tests restore what they change in finally blocks.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace torneTec.Common.Configuration.Tests
{
    /// <summary>
    /// Accessors for executables other than the running program, each on files the test writes.
    /// </summary>
    public class EnvironmentAccessorTests : IDisposable
    {
        private readonly string directory = TestFiles.NewDirectory();
        /// <summary>
        /// A new GUID per test keeps the settings folders, global folder and registry value of one
        /// test apart from those of another.
        /// </summary>
        private readonly string guid = Guid.NewGuid().ToString();
        private readonly string globalFolder;

        public EnvironmentAccessorTests()
        {
            // The accessors later report this folder as CommonGlobalSettingsPath, and its absence
            // is recorded as an error, so it is created before any accessor.
            globalFolder = TestFiles.CreateGlobalFolder(guid);
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
            if (Directory.Exists(globalFolder))
                Directory.Delete(globalFolder, true);
            // Settings folders land in tornetec and then the GUID under LocalApplicationData, as
            // ApplicationSettingsPath ends with the GUID and the lowercase product name.
            string local = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "tornetec", guid);
            if (Directory.Exists(local))
                Directory.Delete(local, true);
        }

        [Fact]
        public void AccessorForAnotherExecutableAndSetExecutablePath()
        {
            string app = TestFiles.WriteConfiguration(directory, "app", "Designer", guid);
            string other = TestFiles.WriteConfiguration(directory, "other", "Viewer", guid);

            EnvironmentAccessor accessor = new EnvironmentAccessor(app);
            Assert.True(accessor.IsConfigurationValidEx());
            Assert.Equal("app.exe", accessor.ExecutableName);
            Assert.Equal(app, accessor.ExecutablePath);
            Assert.Equal("Designer", accessor.ProductName);
            Assert.Equal(guid, accessor.InstallationGuid);
            Assert.Equal("2026", accessor.Release);
            Assert.Equal("3.11", accessor.PythonVersion);
            Assert.Equal("4.2.1.77", string.Join(".", accessor.MajorVersion, accessor.MinorVersion, accessor.MaintenanceVersion, accessor.BuildVersion));
            Assert.Equal(globalFolder, accessor.CommonGlobalSettingsPath);
            Assert.True(Directory.Exists(accessor.ApplicationSettingsPath));
            // The accessor creates the settings folder and names it after the lowercase product
            // name under the GUID, so Designer gives designer.
            Assert.EndsWith(Path.Combine(guid, "designer"), accessor.ApplicationSettingsPath);
            // The temp folder name is the lowercase product name, a dash, and eight lowercase
            // letters or digits.
            Assert.Matches("designer-[a-z0-9]{8}$", accessor.TempPath);

            // SetExecutablePath returns the previous path and re-reads the configuration, so the
            // name, product and settings folder all follow the new executable.
            Assert.Equal(app, accessor.SetExecutablePath(other));
            Assert.Equal("other.exe", accessor.ExecutableName);
            Assert.Equal("Viewer", accessor.ProductName);
            Assert.EndsWith(Path.Combine(guid, "viewer"), accessor.ApplicationSettingsPath);
        }

        [Fact]
        public void DescriptorGivesInstallationSetPathProductRootAndExtensions()
        {
            string app = TestFiles.WriteConfiguration(directory, "app", "Designer", guid, extensions:
                "<ProductExtension Kind=\"Plugin\" Version=\"2.0\" IssueId=\"IS-1\" User=\"ann\" Date=\"2026-01-02\" MajorVersion=\"2\" "
                + "MinorVersion=\"0\" MaintenanceVersion=\"3\" BuildVersion=\"4\" PatchLevel=\"5\" HotfixLevel=\"6\" "
                + "SubBuildVersion=\"7\" ServicePackLevel=\"8\" FileName=\"plugin.dll\" />"
                + "<ProductExtension FileName=\"bare.dll\" />");

            EnvironmentAccessor accessor = new EnvironmentAccessor(app);

            Assert.Equal(Path.Combine(directory, "app"), accessor.InstallationSetPath);
            Assert.Equal(Path.Combine(directory, "app", "products", "Designer"), accessor.ProductRoot);
            Assert.Equal(2, accessor.ProductExtensions.Count);
            IProductExtension full = accessor.ProductExtensions[0];
            Assert.Equal("Plugin 2.0 IS-1 ann 2026-01-02 2 0 3 4 5 6 7 8 plugin.dll", string.Join(" ", full.Kind, full.Version, full.IssueId,
                full.User, full.Date, full.MajorVersion, full.MinorVersion, full.MaintenanceVersion, full.BuildVersion, full.PatchLevel,
                full.HotfixLevel, full.SubBuildVersion, full.ServicePackLevel, full.FileName));
            IProductExtension bare = accessor.ProductExtensions[1];
            Assert.Equal("bare.dll", bare.FileName);
            Assert.Equal(string.Empty, bare.Kind);
            Assert.Equal(string.Empty, bare.ServicePackLevel);
        }

        /// <summary>
        /// The rows show the rule. With major, minor and maintenance parts, the tool version is
        /// built from them and Version is ignored, so 3, 1, 2 with Version 9 give "3.1.2". A
        /// maintenance part of 0 is left off, giving "3.1". With only a major part, Version
        /// "3.0-beta" is used as written.
        /// </summary>
        [Theory]
        [InlineData("MajorVersion=\"3\" MinorVersion=\"1\" MaintenanceVersion=\"2\" Version=\"9\"", "3.1.2")]
        [InlineData("MajorVersion=\"3\" MinorVersion=\"1\" MaintenanceVersion=\"0\"", "3.1")]
        [InlineData("MajorVersion=\"3\" Version=\"3.0-beta\"", "3.0-beta")]
        public void ToolVersionComesFromTheMatchingProduct(string productAttributes, string toolVersion)
        {
            string app = TestFiles.WriteConfiguration(directory, "app", "Designer", guid, productAttributes);

            Assert.Equal(toolVersion, new EnvironmentAccessor(app).ToolVersion);
        }

        [Theory]
        [InlineData("missing file", typeof(ArgumentException))]
        [InlineData("no descriptor reference", typeof(ArgumentException))]
        [InlineData("no global settings folder", typeof(DirectoryNotFoundException))]
        public void IsConfigurationValidExRethrowsTheRecordedError(string fault, Type innerType)
        {
            // No file is written for app.exe itself; each fault is set up by what is or is not
            // written next to it.
            string app = Path.Combine(directory, "app.exe");
            // This configuration names a product but no installation-set descriptor, which the
            // accessor records as an ArgumentException.
            if (fault == "no descriptor reference")
                File.WriteAllText(Path.Combine(directory, "app.Configuration.xml"), "<Configuration UniqueProductName=\"Designer\" />");
            else if (fault == "no global settings folder")
            {
                TestFiles.WriteConfiguration(directory, "app", "Designer", guid);
                // Removing the global folder after writing a valid configuration leaves only that
                // fault, recorded as DirectoryNotFoundException.
                Directory.Delete(globalFolder);
            }

            // Construction does not throw for any of these faults; the error is kept until
            // IsConfigurationValidEx is called.
            EnvironmentAccessor accessor = new EnvironmentAccessor(app);

            ConfigurationException exception = Assert.Throws<ConfigurationException>(() => accessor.IsConfigurationValidEx());
            Assert.IsType(innerType, exception.InnerException);
            Assert.Equal(exception.Message, exception.InnerException.Message);
        }

        [Fact]
        public void OnlineHelpPathComesFromTheHelpDeskLocationMap()
        {
            // A 64-bit process writes under Wow6432Node, where the 32-bit view of HKLM\SOFTWARE is
            // kept, so the value lands where a 32-bit registry lookup finds it; writing under HKLM
            // needs administrator rights.
            string subKey = Environment.Is64BitProcess ? @"SOFTWARE\Wow6432Node\torneTec\HelpDesk\LocationMap" : @"SOFTWARE\torneTec\HelpDesk\LocationMap";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subKey))
            {
                key.SetValue(guid, "https://help.invalid/designer");
            }
            try
            {
                string app = TestFiles.WriteConfiguration(directory, "app", "Designer", guid);

                Assert.Equal("https://help.invalid/designer", new EnvironmentAccessor(app).OnlineHelpPath);
            }
            finally
            {
                // The value is removed even when the assertion fails, so the machine is left as
                // before; the key itself stays.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey, true))
                {
                    key.DeleteValue(guid);
                }
            }
        }

        [Fact]
        public void TypedSettingsAreSavedAndReadBackByANewAccessor()
        {
            string app = TestFiles.WriteConfiguration(directory, "app", "Designer", guid);
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator, so storage that depended on culture
            // would write "1,5"; the checks below show invariant text instead.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (EnvironmentAccessor writer = new EnvironmentAccessor(app))
                {
                    IWriteSettings settings = writer.WriteSettings;
                    settings.WriteFloat32("View", "Zoom", 1.5f);
                    settings.WriteFloat64("View", "Angle", -0.125);
                    settings.WriteInt32("View", "Count", -7);
                    settings.WriteInt64("View", "Size", 1L << 40);
                    settings.WriteUInt32("View", "Mask", uint.MaxValue);
                    settings.WriteUInt64("View", "Id", ulong.MaxValue);
                    settings.WriteString("Window", "Title", "Main");
                }
                Assert.Contains(">1.5<", File.ReadAllText(Path.Combine(new EnvironmentAccessor(app).ApplicationSettingsPath, "Settings.xml")));

                using (EnvironmentAccessor reader = new EnvironmentAccessor(app))
                {
                    IReadSettings settings = reader.ReadSettings;
                    Assert.Equal(1.5f, settings.ReadFloat32("View", "Zoom", 0));
                    Assert.Equal(-0.125, settings.ReadFloat64("View", "Angle", 0));
                    Assert.Equal(-7, settings.ReadInt32("View", "Count", 0));
                    Assert.Equal(1L << 40, settings.ReadInt64("View", "Size", 0));
                    Assert.Equal(uint.MaxValue, settings.ReadUInt32("View", "Mask", 0));
                    Assert.Equal(ulong.MaxValue, settings.ReadUInt64("View", "Id", 0));
                    Assert.Equal("Main", settings.ReadString("Window", "Title", null));
                    // The last three reads give their defaults: a missing key, a missing section,
                    // and the text "Main", which does not parse as an integer.
                    Assert.Equal(3, settings.ReadInt32("View", "Missing", 3));
                    Assert.Equal("none", settings.ReadString("Missing", "Title", "none"));
                    Assert.Equal(4, settings.ReadInt32("Window", "Title", 4));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GlobalSettingsAreReadFromTheCommonGlobalSettingsFolder()
        {
            string app = TestFiles.WriteConfiguration(directory, "app", "Designer", guid);
            // The global file is written by hand in the same Section and Value form that the
            // handler reads.
            File.WriteAllText(Path.Combine(globalFolder, "Settings.xml"),
                "<Settings><Section Name=\"Network\"><Value Key=\"Host\">local</Value><Value Key=\"Port\">27000</Value></Section></Settings>");

            IReadSettingsGlobal settings = new EnvironmentAccessor(app).ReadSettingsGlobal;

            Assert.Equal("local", settings.ReadString("Network", "Host", null));
            Assert.Equal(27000, settings.ReadInt32("Network", "Port", 0));
            Assert.Equal(1.0, settings.ReadFloat64("Network", "Timeout", 1.0));
        }
    }
}
