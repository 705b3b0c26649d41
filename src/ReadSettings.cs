/*
 * Turns stored setting text into typed values. Every numeric read fetches the text from the shared
 * XmlSettingsHandler of its folder and parses it with a TryParse method passed to one generic
 * helper. The public constructors pick the user settings folder, and the protected one lets a
 * subclass read another folder.
 */
using System;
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
        /// <summary>
        /// Matches the shape of the numeric TryParse overloads that take a style and a format
        /// provider, so int.TryParse and the others can be passed as method groups.
        /// </summary>
        private delegate bool TryParse<T>(string text, NumberStyles style, IFormatProvider provider, out T value);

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
            // Float allows a sign, a decimal point and an exponent but no thousands separators, so
            // "1,500" gives the default.
            return Read(section, key, defaultValue, float.TryParse, NumberStyles.Float);
        }

        public double ReadFloat64(string section, string key, double defaultValue)
        {
            return Read(section, key, defaultValue, double.TryParse, NumberStyles.Float);
        }

        public int ReadInt32(string section, string key, int defaultValue)
        {
            return Read(section, key, defaultValue, int.TryParse, NumberStyles.Integer);
        }

        public long ReadInt64(string section, string key, long defaultValue)
        {
            return Read(section, key, defaultValue, long.TryParse, NumberStyles.Integer);
        }

        public uint ReadUInt32(string section, string key, uint defaultValue)
        {
            return Read(section, key, defaultValue, uint.TryParse, NumberStyles.Integer);
        }

        public ulong ReadUInt64(string section, string key, ulong defaultValue)
        {
            return Read(section, key, defaultValue, ulong.TryParse, NumberStyles.Integer);
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            // Only a missing section or key gives the default; stored empty text comes back as an
            // empty string.
            return handler.Read(section, key) ?? defaultValue;
        }

        private T Read<T>(string section, string key, T defaultValue, TryParse<T> tryParse, NumberStyles style)
        {
            T value;
            // A null from a missing entry makes TryParse return false, so the default comes back;
            // text such as "Main" read as an int does the same.
            return tryParse(handler.Read(section, key), style, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}
