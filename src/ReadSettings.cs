using System.Globalization;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Reads the user settings file in an accessor's ApplicationSettingsPath. Numbers are stored
    /// culture-invariantly; a missing file, section or key, or a value that does not parse, gives
    /// back the default.
    /// </summary>
    internal class ReadSettings : IReadSettings
    {
        private readonly XmlSettingsHandler handler;

        public ReadSettings() : this(EnvironmentAccessor.GetDefaultEnvironmentAccessor())
        {
        }

        public ReadSettings(EnvironmentAccessor environmentAccessor) : this(environmentAccessor, environmentAccessor.ApplicationSettingsPath)
        {
        }

        protected ReadSettings(EnvironmentAccessor environmentAccessor, string directory)
        {
            handler = XmlSettingsHandler.GetInstance(environmentAccessor, directory);
        }

        public float ReadFloat32(string section, string key, float defaultValue)
        {
            float value;
            return float.TryParse(handler.Read(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public double ReadFloat64(string section, string key, double defaultValue)
        {
            double value;
            return double.TryParse(handler.Read(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public int ReadInt32(string section, string key, int defaultValue)
        {
            int value;
            return int.TryParse(handler.Read(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public long ReadInt64(string section, string key, long defaultValue)
        {
            long value;
            return long.TryParse(handler.Read(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public uint ReadUInt32(string section, string key, uint defaultValue)
        {
            uint value;
            return uint.TryParse(handler.Read(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public ulong ReadUInt64(string section, string key, ulong defaultValue)
        {
            ulong value;
            return ulong.TryParse(handler.Read(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            return handler.Read(section, key) ?? defaultValue;
        }
    }
}
