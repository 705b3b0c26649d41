using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Typed reads of a user setting; a missing section or key gives back defaultValue.
    /// </summary>
    [ComVisible(true)]
    [Guid("2F6B8C74-4E5D-4A91-8C06-4D1B0E9F7A44")]
    public interface IReadSettings
    {
        float ReadFloat32(string section, string key, float defaultValue);

        double ReadFloat64(string section, string key, double defaultValue);

        int ReadInt32(string section, string key, int defaultValue);

        long ReadInt64(string section, string key, long defaultValue);

        uint ReadUInt32(string section, string key, uint defaultValue);

        ulong ReadUInt64(string section, string key, ulong defaultValue);

        string ReadString(string section, string key, string defaultValue);
    }
}
