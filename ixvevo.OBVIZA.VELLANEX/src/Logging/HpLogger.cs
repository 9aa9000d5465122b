using ixvevo.Platform.Shared.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace ixvevo.OBVIZA.VELLANEX.Logging
{
    /// <summary>
    /// Static holder for the plugin's shared log; the first access to Log triggers setup, so the
    /// startup banner is written once per process.
    /// </summary>
    static class HpLogger
    {
        /// <summary>
        /// Runs once, before the first use of Log. The file listener has to be added before
        /// LogStartupInfo writes the banner, so these two calls must stay in this order.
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
            Log.Listeners.Add(new LogListenerFile(Level.Verbose, "HP VELLANEX CSM Plugin", "MinLogLevel-File", "HpVellanexCsmPlugin.log", "MaxLogSize-File"));
        }

        private static void LogStartupInfo()
        {
            StringBuilder sb = new StringBuilder();
            Assembly assembly = Assembly.GetExecutingAssembly();

            sb.AppendLine();
            sb.AppendLine("---------------------------------------------------------------------------------------------------");
            sb.AppendLine("Assembly Location  : " + assembly.Location);
            sb.AppendLine(String.Format("Assembly Version   : {0}", assembly.GetName().Version));

            // The file version and last-write time of the loaded assembly. The time uses the
            // invariant culture, so it reads the same on any machine locale.
            String fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            String timestamp = new FileInfo(assembly.Location).LastWriteTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            sb.AppendLine("File Version       : " + fileVersion);
            sb.AppendLine("Assembly Timestamp : " + timestamp);

            sb.AppendLine("---------------------------------------------------------------------------------------------------");
            Log.Information(sb.ToString());
        }
    }
}
