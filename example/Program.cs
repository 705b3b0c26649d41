/*
 * Prints what the library reports for the running program's own configuration, then counts runs in
 * a user setting and records a start time through a settings class. The accessor is used inside a
 * using block, and the counter is read, incremented and written through its ReadSettings and
 * WriteSettings, then read back. After that block, ExampleSettings, an ApplicationSettingsBase,
 * goes through ConfigurationSettingsProvider for LastStarted, so the library loads and saves that
 * value instead of the .NET default provider.
 */
using System;
using System.Configuration;
using torneTec.Common.Configuration;

namespace Example
{
    /// <summary>
    /// Finds its own configuration through the library, prints it, then keeps a user setting.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            using (EnvironmentAccessor accessor = new EnvironmentAccessor())
            {
                Console.WriteLine("Product:                 {0} ({1})", accessor.ProductName, accessor.InstallationGuid);
                Console.WriteLine("Release and versions:    {0}, {1}.{2}.{3}.{4}, tool {5}, Python {6}", accessor.Release, accessor.MajorVersion,
                    accessor.MinorVersion, accessor.MaintenanceVersion, accessor.BuildVersion, accessor.ToolVersion, accessor.PythonVersion);
                Console.WriteLine("Executable:              {0}", accessor.ExecutablePath);
                Console.WriteLine("Installation set:        {0}", accessor.InstallationSetPath);
                Console.WriteLine("Product root:            {0}", accessor.ProductRoot);
                Console.WriteLine("User settings:           {0}", accessor.ApplicationSettingsPath);
                Console.WriteLine("Common settings:         {0}", accessor.CommonApplicationSettingsPath);
                Console.WriteLine("Global settings:         {0}", accessor.CommonGlobalSettingsPath);
                Console.WriteLine("Log:                     {0}", accessor.LogPath);
                Console.WriteLine("Temp:                    {0}", accessor.TempPath);
                Console.WriteLine("User work folder:        {0}", accessor.UserWorkFolder);
                // A null OnlineHelpPath, meaning no help location is registered, is shown as a
                // placeholder instead of an empty field.
                Console.WriteLine("Online help:             {0}", accessor.OnlineHelpPath ?? "(none registered)");
                for (int i = 0; i < accessor.ProductExtensions.Count; i++)
                {
                    IProductExtension extension = accessor.ProductExtensions[i];
                    Console.WriteLine("Extension {0}:             kind '{1}', version '{2}', file '{3}', hotfix '{4}'", i, extension.Kind,
                        extension.Version, extension.FileName, extension.HotfixLevel);
                }
                // For the faults the tests cover, this call throws ConfigurationException with the
                // recorded error inside rather than printing False.
                Console.WriteLine("Configuration valid:     {0}", accessor.IsConfigurationValidEx());

                // A missing file, section or key, or text that is not an integer, reads as 0, so
                // the first run writes 1 and each later run adds one.
                int runs = accessor.ReadSettings.ReadInt32("Example", "Runs", 0) + 1;
                accessor.WriteSettings.WriteInt32("Example", "Runs", runs);
                // Each write is saved to Settings.xml at once, so the read-back reflects the
                // stored text.
                Console.WriteLine("User setting Runs:       {0} written, {1} read back", runs, accessor.ReadSettings.ReadInt32("Example", "Runs", 0));
            }

            ExampleSettings settings = new ExampleSettings();
            Console.WriteLine("Settings class:          last started {0}", settings.LastStarted);
            // The "s" pattern stores local time as yyyy-MM-ddTHH:mm:ss under any culture; on the
            // first run the line above prints the default "never".
            settings.LastStarted = DateTime.Now.ToString("s");
            settings.Save();
        }
    }

    /// <summary>
    /// A settings class whose user settings the library's provider keeps.
    /// </summary>
    [SettingsProvider(typeof(ConfigurationSettingsProvider))]
    internal class ExampleSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("never")]
        public string LastStarted { get { return (string)this["LastStarted"]; } set { this["LastStarted"] = value; } }
    }
}
