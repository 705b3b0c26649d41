using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Typed reads of a global setting, with the same calls as the user settings reader.
    /// </summary>
    [ComVisible(true)]
    [Guid("7B3D9E85-5F6A-4BA2-9D17-5E2C1F0A8B55")]
    public interface IReadSettingsGlobal : IReadSettings
    {
    }
}
