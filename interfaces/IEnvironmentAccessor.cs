/*
 * Declares the COM-visible core of an accessor: the settings, temp and installation paths of one
 * executable, the product identity, the two settings readers and the writer, and the validity
 * checks. The fixed Guid is the interface identity that COM clients bind to, so changing it, or
 * the order or signatures of the members, breaks compiled clients.
 */
using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// The paths, product data and settings of one executable's configuration.
    /// </summary>
    [ComVisible(true)]
    [Guid("6D0F5A21-3C4E-4B7A-9E21-0B8C5D4E7F11")]
    public interface IEnvironmentAccessor
    {
        string ApplicationSettingsPath { get; }

        string CommonApplicationSettingsPath { get; }

        string CommonGlobalSettingsPath { get; }

        string ExecutableName { get; }

        string ExecutablePath { get; set; }

        string InstallationSetPath { get; }

        string TempPath { get; }

        string PythonVersion { get; }

        string ProductName { get; }

        string InstallationGuid { get; }

        string OnlineHelpPath { get; }

        IReadSettings ReadSettings { get; }

        IReadSettingsGlobal ReadSettingsGlobal { get; }

        IWriteSettings WriteSettings { get; }

        bool IsConfigurationValid();

        bool IsConfigurationValidInternal();
    }
}
