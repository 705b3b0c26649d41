/*
 * Extends the base contract for COM clients with the product root, user work and log folders, the
 * release and version parts as strings, and IsConfigurationValidEx, which throws
 * ConfigurationException for the faults the tests cover instead of returning false.
 */
using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Adds the product's release, versions, root and user folders.
    /// </summary>
    [ComVisible(true)]
    [Guid("0C1B7E52-8D3A-4F60-A5B4-2E9D6C7A8B22")]
    public interface IEnvironmentAccessor2 : IEnvironmentAccessor
    {
        string ProductRoot { get; }

        string UserWorkFolder { get; }

        string LogPath { get; }

        string Release { get; }

        string MajorVersion { get; }

        string MinorVersion { get; }

        string MaintenanceVersion { get; }

        string BuildVersion { get; }

        bool IsConfigurationValidEx();
    }
}
