/*
 * Backs .NET application settings with the typed ReadSettings and WriteSettings helpers, using one
 * section per settings group. GetPropertyValues reads each property that has a declared default,
 * passing that default as the reader's fallback argument, and returns values already typed.
 * SetPropertyValues writes back only user-scoped values. Both methods dispatch on the property
 * type to the matching typed call, and bool is stored through the Int32 calls as 0 or 1.
 * Conversions use the invariant culture, so parsing does not depend on the current culture.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;

namespace torneTec.Common.Configuration
{
    public class ConfigurationSettingsProvider : SettingsProvider
    {
        /// <summary>
        /// This is the shared format for every Convert.ChangeType call below, so a serialized "1.5"
        /// parses as 1.5 even under a culture that uses a comma as its decimal separator.
        /// </summary>
        private static NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;
        private ReadSettings readSettings;
        private WriteSettings writeSettings;

        public ConfigurationSettingsProvider()
        {
            // These are parameterless constructions, whereas EnvironmentAccessor passes itself
            // when it creates the same types.
            readSettings = new ReadSettings();
            writeSettings = new WriteSettings();
        }

        public override string ApplicationName
        {
            // Each read constructs a new EnvironmentAccessor, which runs its full initialization
            // and reads the configuration files again, then returns that accessor's executable
            // name.
            get
            {
                EnvironmentAccessor environmentAccessor = new EnvironmentAccessor();
                return environmentAccessor.ExecutableName;
            }
            // Assignments are discarded, so the name always comes from the running executable.
            set
            {
            }
        }

        public override void Initialize(string name, NameValueCollection col)
        {
            // The incoming provider name is replaced by the executable name, so the provider's
            // Name is that of the running program.
            base.Initialize(this.ApplicationName, col);
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals)
        {
            // The settings group name selects the section, and every property in this call is
            // written to that section.
            string section = GetSection(context);

            foreach (SettingsPropertyValue propval in propvals)
            {
                // Application-scoped properties, and values that have no serialized form, are not
                // written.
                if (IsUserScoped(propval.Property) && propval.SerializedValue != null)
                {
                    Type propType = propval.Property.PropertyType;

                    // SerializedValue may be text or an already typed value, and ChangeType
                    // converts either to the property type. A property type missing from this
                    // chain is skipped without any write.
                    if (propType == typeof(float))
                    {
                        writeSettings.WriteFloat32(section, propval.Name, (float)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                    else if (propType == typeof(double))
                    {
                        writeSettings.WriteFloat64(section, propval.Name, (double)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                    else if (propType == typeof(bool))
                    {
                        // Booleans go through the Int32 writer, so true is written as 1 and false
                        // as 0.
                        int value = 0;
                        if ((bool)Convert.ChangeType(propval.SerializedValue, propType, numberFormat))
                        {
                            value = 1;
                        }
                        writeSettings.WriteInt32(section, propval.Name, value);
                    }
                    else if (propType == typeof(int))
                    {
                        writeSettings.WriteInt32(section, propval.Name, (int)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                    else if (propType == typeof(long))
                    {
                        writeSettings.WriteInt64(section, propval.Name, (long)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                    else if (propType == typeof(uint))
                    {
                        writeSettings.WriteUInt32(section, propval.Name, (uint)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                    else if (propType == typeof(ulong))
                    {
                        writeSettings.WriteUInt64(section, propval.Name, (ulong)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                    else if (propType == typeof(string))
                    {
                        writeSettings.WriteString(section, propval.Name, (string)Convert.ChangeType(propval.SerializedValue, propType, numberFormat));
                    }
                }
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection props)
        {
            string section = GetSection(context);
            SettingsPropertyValueCollection propValues = new SettingsPropertyValueCollection();

            foreach (SettingsProperty prop in props)
            {
                // IsDirty is false because the value comes straight from storage or from the
                // default, not from a change by the caller.
                SettingsPropertyValue propValue = new SettingsPropertyValue(prop);
                propValue.IsDirty = false;

                Type propType = prop.PropertyType;

                object defaultValue = null;
                // Properties with no declared default are left out of the returned collection
                // entirely.
                if (prop.DefaultValue != null)
                {
                    if (propType == typeof(float))
                    {
                        // The declared default is converted to the property type and passed to the
                        // reader as its default argument; for example, "0.5" becomes 0.5f.
                        defaultValue = readSettings.ReadFloat32(section, prop.Name, (float)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else if (propType == typeof(double))
                    {
                        defaultValue = readSettings.ReadFloat64(section, prop.Name, (double)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else if (propType == typeof(bool))
                    {
                        // The bool default becomes 0 or 1 for ReadInt32. Any stored value other
                        // than 0 reads as true, so 2 gives true and 0 gives false.
                        int dv = 0;
                        if ((bool)Convert.ChangeType(prop.DefaultValue, propType, numberFormat))
                        {
                            dv = 1;
                        }
                        defaultValue = true;
                        if (readSettings.ReadInt32(section, prop.Name, dv) == 0)
                        {
                            defaultValue = false;
                        }
                    }
                    else if (propType == typeof(int))
                    {
                        defaultValue = readSettings.ReadInt32(section, prop.Name, (int)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else if (propType == typeof(long))
                    {
                        defaultValue = readSettings.ReadInt64(section, prop.Name, (long)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else if (propType == typeof(uint))
                    {
                        defaultValue = readSettings.ReadUInt32(section, prop.Name, (uint)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else if (propType == typeof(ulong))
                    {
                        defaultValue = readSettings.ReadUInt64(section, prop.Name, (ulong)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else if (propType == typeof(string))
                    {
                        defaultValue = readSettings.ReadString(section, prop.Name, (string)Convert.ChangeType(prop.DefaultValue, propType, numberFormat));
                    }
                    else
                    {
                        // Other types are not stored, so their declared default is deserialized.
                        defaultValue = propValue.PropertyValue;
                    }

                    // The typed value is also set as the serialized value, and the property
                    // value after it, so the provider's consumer does not deserialize it again.
                    propValue.SerializedValue = defaultValue;
                    propValue.PropertyValue = defaultValue;

                    propValues.Add(propValue);
                }
            }
            return propValues;
        }

        private static string GetSection(SettingsContext context)
        {
            // A missing or non-string "GroupName" entry gives a null section.
            return context["GroupName"] as string;
        }

        /// <summary>
        /// The check matches the exact attribute type, so a subclass of UserScopedSettingAttribute
        /// does not count. Every entry is visited rather than stopping at the first match.
        /// </summary>
        private bool IsUserScoped(SettingsProperty property)
        {
            bool foundUserScoped = false;
            foreach (System.Collections.DictionaryEntry attribute in property.Attributes)
            {
                if (attribute.Value.GetType() == typeof(UserScopedSettingAttribute))
                {
                    foundUserScoped = true;
                }
            }
            return foundUserScoped;
        }
    }
}
