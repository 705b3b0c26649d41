/*
 * Round-trips a settings class through ConfigurationSettingsProvider and checks how its values
 * land in the running program's user settings. ViewSettings has one user-scoped property per
 * stored type plus one application-scoped property. The second test reads and writes the
 * provider's entries directly through the accessor to see their stored form.
 */
using System;
using System.Configuration;
using Xunit;

namespace torneTec.Common.Configuration.Tests
{
    [SettingsProvider(typeof(ConfigurationSettingsProvider))]
    public class ViewSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("5")]
        public int Count { get { return (int)this["Count"]; } set { this["Count"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0.5")]
        public float Zoom { get { return (float)this["Zoom"]; } set { this["Zoom"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Angle { get { return (double)this["Angle"]; } set { this["Angle"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Visible { get { return (bool)this["Visible"]; } set { this["Visible"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public long Size { get { return (long)this["Size"]; } set { this["Size"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public uint Mask { get { return (uint)this["Mask"]; } set { this["Mask"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public ulong Id { get { return (ulong)this["Id"]; } set { this["Id"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Untitled")]
        public string Title { get { return (string)this["Title"]; } set { this["Title"] = value; } }

        [UserScopedSetting, DefaultSettingValue("never saved")]
        public string Note { get { return (string)this["Note"]; } set { this["Note"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Friday")]
        public DayOfWeek Day { get { return (DayOfWeek)this["Day"]; } set { this["Day"] = value; } }

        /// <summary>
        /// This property is application-scoped, so the provider does not save it; the first test
        /// sets it and still reads the default back.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("shipped")]
        public string Edition { get { return (string)this["Edition"]; } set { this["Edition"] = value; } }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another, which matters here because they share
    /// the running program's settings file.
    /// </summary>
    [Collection("Running program")]
    public class ConfigurationSettingsProviderTests
    {
        [Fact]
        public void SavedUserSettingsAreReadByANewInstance()
        {
            // 1L << 40 is 1099511627776, beyond the int range; together with the maxima of uint
            // and ulong it checks that large values are not cut short or turned negative on the
            // way.
            ViewSettings saved = new ViewSettings { Count = 42, Zoom = 1.5f, Angle = -2.25, Visible = true, Size = 1L << 40,
                Mask = uint.MaxValue, Id = ulong.MaxValue, Title = "Plan", Edition = "changed" };
            saved.Save();

            ViewSettings read = new ViewSettings();
            Assert.Equal(42, read.Count);
            Assert.Equal(1.5f, read.Zoom);
            Assert.Equal(-2.25, read.Angle);
            Assert.True(read.Visible);
            Assert.Equal(1L << 40, read.Size);
            Assert.Equal(uint.MaxValue, read.Mask);
            Assert.Equal(ulong.MaxValue, read.Id);
            Assert.Equal("Plan", read.Title);
            // Note was never set, so it keeps its default after the save.
            Assert.Equal("never saved", read.Note);
            Assert.Equal("shipped", read.Edition);
            Assert.Equal(DayOfWeek.Friday, read.Day);
        }

        [Fact]
        public void BooleansAreStoredAsOneOrZeroAndAnyOtherIntegerReadsTrue()
        {
            // The provider files values under a section named by the settings class's full type
            // name, with the property name as the key.
            string section = typeof(ViewSettings).FullName;
            // The default accessor reaches the same user file that the provider writes, so its
            // reads show the raw stored integers.
            EnvironmentAccessor accessor = EnvironmentAccessor.GetDefaultEnvironmentAccessor();
            ViewSettings settings = new ViewSettings { Visible = true };
            settings.Save();
            Assert.Equal(1, accessor.ReadSettings.ReadInt32(section, "Visible", -1));
            settings.Visible = false;
            settings.Save();
            Assert.Equal(0, accessor.ReadSettings.ReadInt32(section, "Visible", -1));

            accessor.WriteSettings.WriteInt32(section, "Visible", 2);
            Assert.True(new ViewSettings().Visible);
        }
    }
}
