/*
 * Declares one write for each type that IReadSettings can read back, each taking a section and key
 * that together name one stored value; writing an existing pair replaces its text. WriteSettings
 * stores numbers culture-invariantly and saves each call.
 */
using System.Runtime.InteropServices;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Typed writes of a user setting.
    /// </summary>
    [ComVisible(true)]
    [Guid("4C8A0F96-6A7B-4CB3-AE28-6F3D2A1B9C66")]
    public interface IWriteSettings
    {
        void WriteFloat32(string section, string key, float value);

        void WriteFloat64(string section, string key, double value);

        void WriteInt32(string section, string key, int value);

        void WriteInt64(string section, string key, long value);

        void WriteUInt32(string section, string key, uint value);

        void WriteUInt64(string section, string key, ulong value);

        void WriteString(string section, string key, string value);
    }
}
