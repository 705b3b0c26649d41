/*
 * Turns typed values into the text that ReadSettings parses and hands it to the XmlSettingsHandler
 * of the user settings folder, the same instance that ReadSettings gets for that folder in this
 * process. Every call rewrites the whole file, so each write in a series costs one save.
 */
using System.Globalization;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Writes the user settings file in an accessor's ApplicationSettingsPath, culture-invariantly;
    /// each write is saved at once.
    /// </summary>
    internal class WriteSettings : IWriteSettings
    {
        private readonly XmlSettingsHandler handler;

        public WriteSettings() : this(EnvironmentAccessor.GetDefaultEnvironmentAccessor())
        {
        }

        public WriteSettings(EnvironmentAccessor environmentAccessor)
        {
            handler = XmlSettingsHandler.GetInstance(environmentAccessor, environmentAccessor.ApplicationSettingsPath);
        }

        public void WriteFloat32(string section, string key, float value)
        {
            // The round-trip "R" format keeps enough digits for ReadSettings to parse the same
            // value back, with a "." decimal point under any culture; 1.5f is stored as "1.5".
            handler.Write(section, key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void WriteFloat64(string section, string key, double value)
        {
            handler.Write(section, key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void WriteInt32(string section, string key, int value)
        {
            // Invariant culture fixes the negative sign as "-", so -7 is stored as "-7".
            handler.Write(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteInt64(string section, string key, long value)
        {
            handler.Write(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteUInt32(string section, string key, uint value)
        {
            handler.Write(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteUInt64(string section, string key, ulong value)
        {
            handler.Write(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteString(string section, string key, string value)
        {
            handler.Write(section, key, value);
        }
    }
}
