using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Adds the product extensions, the tool version and switching to another executable.
    /// </summary>
    [ComVisible(true)]
    [Guid("9A4E3F63-1B2C-4D8E-B7F5-3C0A9D8E6F33")]
    public interface IEnvironmentAccessor3 : IEnvironmentAccessor2
    {
        IProductExtensions ProductExtensions { get; }

        string ToolVersion { get; }

        string SetExecutablePath(string newExecutablePath);
    }
}
