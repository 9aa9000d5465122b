/*
 * Provides a lazily created, process-wide logger that records assembly details once when it is
 * first used. Also adds an extension that logs an exception together with a message at verbose
 * level.
 */
using ixvevo.Platform.Shared.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace ixvevo.OBVIZA.CPR.Logging
{
    static class HpLogger
    {
        /// <summary>
        /// This runs once, on first access to the class. Logging must be set up before the banner
        /// because the banner is written through Log.
        /// </summary>
        static HpLogger()
        {
            InitializeLogging();
            LogStartupInfo();
        }

        public static hpLog Log { get; private set; }

        private static void InitializeLogging()
        {
            // Create the main logger
            Log = new hpLog();
            // Only one listener is registered, passing Level.Verbose and the log file name.
            Log.Listeners.Add(new LogListenerFile(Level.Verbose, "HP CPR CSM Plugin", "MinLogLevel-File", "HpCprCsmPlugin.log", "MaxLogSize-File"));
        }

        private static void LogStartupInfo()
        {
            StringBuilder sb = new StringBuilder();
            Assembly assembly = Assembly.GetExecutingAssembly();

            sb.AppendLine();
            sb.AppendLine("---------------------------------------------------------------------------------------------------");
            sb.AppendLine("Assembly Location  : " + assembly.Location);
            sb.AppendLine(String.Format("Assembly Version   : {0}", assembly.GetName().Version));

            String fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            // Invariant culture keeps the timestamp format the same whatever the machine's locale.
            String timestamp = new FileInfo(assembly.Location).LastWriteTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            sb.AppendLine("File Version       : " + fileVersion);
            sb.AppendLine("Assembly Timestamp : " + timestamp);

            sb.AppendLine("---------------------------------------------------------------------------------------------------");
            Log.Information(sb.ToString());
            Log.Verbose("NOT FOR RELEASE - DISABLE BEFORE SHIPPING");
        }
    }

    static class LoggerExtensions
    {
        public static void Verbose(this hpLog logger, Exception exception, String friendlyMessage, params Object[] objects)
        {
            StringBuilder sb = new StringBuilder();
            // Writes the message, the exception's message and its stack trace on separate lines. A
            // null exception throws here, and an exception that was never thrown has a null stack
            // trace, which adds just an empty line.
            sb.AppendLine(friendlyMessage);
            sb.AppendLine(exception.Message);
            sb.AppendLine(exception.StackTrace);

            // The objects array is passed on to the logger unchanged.
            logger.Verbose(sb.ToString(), objects);
        }
    }
}
