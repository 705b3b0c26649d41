/*
 * Exposes the attributes of one extension entry to .NET and COM clients as strings, the version
 * parts included. A client gets the text as written, such as "2" or "plugin.dll", and never a
 * parsed number.
 */
using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// One ProductExtension element of the installation-set descriptor.
    /// </summary>
    [ComVisible(true)]
    [Guid("5E9B1A07-7B8C-4DC4-BF39-7A4E3B2C0D77")]
    public interface IProductExtension
    {
        string Kind { get; }

        string Version { get; }

        string IssueId { get; }

        string User { get; }

        string Date { get; }

        string MajorVersion { get; }

        string MinorVersion { get; }

        string MaintenanceVersion { get; }

        string BuildVersion { get; }

        string PatchLevel { get; }

        string HotfixLevel { get; }

        string SubBuildVersion { get; }

        string ServicePackLevel { get; }

        string FileName { get; }
    }
}
