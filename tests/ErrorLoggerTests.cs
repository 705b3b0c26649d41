/*
 * Checks that an accessor for an executable with no configuration file beside it writes an error
 * naming that file to the Application event log.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace torneTec.Common.Configuration.Tests
{
    public class ErrorLoggerTests
    {
        [Fact]
        public void MissingConfigurationFileIsLoggedAsAnError()
        {
            string directory = TestFiles.NewDirectory();
            string configurationFile = Path.Combine(directory, "app.Configuration.xml");

            // The accessor maps app.exe to app.Configuration.xml, and the empty new folder has no
            // such file.
            new EnvironmentAccessor(Path.Combine(directory, "app.exe"));

            Assert.Contains(new EventLog("Application").Entries.Cast<EventLogEntry>(), entry => entry.Source == "torneTec CMN Configuration 2.0"
                && entry.EntryType == EventLogEntryType.Error && entry.Message.Contains(configurationFile + " not found"));
            Directory.Delete(directory);
        }
    }
}
