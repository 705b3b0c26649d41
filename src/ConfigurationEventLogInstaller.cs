/*
 * Registers this library's event log source in the Application log when an installer tool runs the
 * assembly's installers. RunInstaller(true) makes such tools pick up the class, and the source
 * string matches ErrorLogger's.
 */
using System.Configuration.Install;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace torneTec.Common.Configuration
{
    [RunInstaller(true)]
    [ComVisible(false)]
    public class ConfigurationEventLogInstaller : Installer
    {
        private EventLogInstaller eventLogInstaller;

        public ConfigurationEventLogInstaller()
        {
            // Create Instance of EventLogInstaller
            eventLogInstaller = new EventLogInstaller();
            eventLogInstaller.Source = "torneTec CMN Configuration 2.0";
            eventLogInstaller.Log = "Application";
            Installers.Add(eventLogInstaller);
        }
    }
}
