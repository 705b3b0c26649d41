using System;
using System.IO;

namespace torneTec.Common.Configuration.Tests
{
    /// <summary>
    /// Writes an executable's configuration file and the installation-set descriptor it points to.
    /// </summary>
    internal static class TestFiles
    {
        public static string NewDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cfgtest-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// Writes &lt;name&gt;.Configuration.xml into directory and the descriptor three levels
        /// below &lt;directory&gt;/&lt;name&gt;, so the computed installation set path is
        /// &lt;directory&gt;/&lt;name&gt;. Returns the executable's path.
        /// </summary>
        public static string WriteConfiguration(string directory, string name, string product, string guid,
            string productAttributes = "Version=\"1.0\"", string extensions = "")
        {
            string descriptor = Path.Combine(name, "a", "b", "InstallationSet.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(directory, descriptor)));
            File.WriteAllText(Path.Combine(directory, descriptor),
                "<InstallationSet><InstallationSetInstance GUID=\"" + guid + "\" Release=\"2026\" PythonVersion=\"3.11\" "
                + "MajorVersion=\"4\" MinorVersion=\"2\" MaintenanceVersion=\"1\" BuildVersion=\"77\" />"
                + "<Product UniqueName=\"" + product + "\" RelativePath=\"products/" + product + "\" " + productAttributes + " />"
                + extensions + "</InstallationSet>");
            File.WriteAllText(Path.Combine(directory, name + ".Configuration.xml"),
                "<?xml version=\"1.0\"?><Configuration UniqueProductName=\"" + product + "\" InstallationSetInfoPath=\"" + descriptor + "\" />");
            return Path.Combine(directory, name + ".exe");
        }

        /// <summary>
        /// The global settings folder that a product's installation makes, with Linux's lower-case
        /// folder part.
        /// </summary>
        public static string CreateGlobalFolder(string guid)
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "tornetec", guid)).FullName;
        }
    }
}
