using System;
using System.Diagnostics;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// Static helper that writes to the Application event log under the source the installer
    /// registers. Logging failures are never propagated and only go to Trace.
    /// </summary>
    internal sealed class ErrorLogger
    {
        #region Constructors

        ///<summary>
        /// Private constructor to prevent instantiation
        /// </summary>
        private ErrorLogger()
        {
        }

        #endregion Constructors

        #region Public methods

        ///<summary>
        /// Logs an exception as an error to the application event log.
        /// </summary>
        /// <param name="exceptionToLog">The error exception to log</param>
        public static void LogError(Exception exceptionToLog)
        {
            LogException(exceptionToLog, EventLogEntryType.Error);
        }

        ///<summary>
        /// Logs an exception as a warning to the application event log.
        /// </summary>
        /// <param name="exceptionToLog">The warning exception to log</param>
        public static void LogWarning(Exception exceptionToLog)
        {
            LogException(exceptionToLog, EventLogEntryType.Warning);
        }

        ///<summary>
        /// Logs an information string to the application event log.
        /// </summary>
        /// <param name="informationString">The information string to log</param>
        public static void LogInformation(string informationString)
        {
            try
            {
                // Writing fails when the source is not registered or access is denied; the catch
                // keeps logging from masking the original error.
                eventLog.WriteEntry(informationString, EventLogEntryType.Information);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        ///<summary>
        /// Logs a string as an error to the application event log.
        /// </summary>
        /// <param name="informationString">The information string to log</param>
        public static void LogError(string informationString)
        {
            try
            {
                eventLog.WriteEntry(informationString, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }

        #endregion Public methods

        #region Private methods

        private static void LogException(Exception exceptionToLog, EventLogEntryType eventType)
        {
            try
            {
                // Entries have the form "message (source)". Source is the assembly or application
                // that raised the exception and may be null.
                string formatException = string.Format("{0} ({1})", exceptionToLog.Message, exceptionToLog.Source);
                eventLog.WriteEntry(formatException, eventType);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
        }
       
        #endregion Private methods

        #region Class data

        private static string eventLogSource = "torneTec CMN Configuration 2.0";
        /// <summary>
        /// Created once per process, bound to the local machine's Application log.
        /// </summary>
        private static EventLog eventLog = new EventLog("Application", Environment.MachineName, eventLogSource);
        #endregion Class data
    }
}
