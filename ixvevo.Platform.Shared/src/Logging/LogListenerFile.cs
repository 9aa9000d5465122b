using System;
using System.Globalization;
using System.IO;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.Platform.Shared.Logging
{
    /// <summary>
    /// Appends entries to a file in the user's local application data folder (ixvevo/Logs). The
    /// lowest level kept and the size at which the file starts over can be set by the registry values
    /// named minLevelValue and maxSizeValue under HKLM\Software\HP\Logging.
    /// </summary>
    public class LogListenerFile : LogListener
    {
        private const string RegistryKey = @"Software\HP\Logging";
        private const uint DefaultMaxSize = 10 * 1024 * 1024;
        private static readonly object s_Lock = new object();
        private readonly string m_AppName;
        private readonly Level m_MinLevel;
        private readonly long m_MaxSize;

        public LogListenerFile(Level defaultMinLevel, string appName, string minLevelValue, string fileName, string maxSizeValue)
        {
            m_AppName = appName;
            m_MinLevel = defaultMinLevel;
            m_MaxSize = DefaultMaxSize;
            try
            {
                using (var reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    m_MinLevel = (Level)reader.Get(minLevelValue, (uint)defaultMinLevel);
                    m_MaxSize = reader.Get(maxSizeValue, DefaultMaxSize);
                }
            }
            catch
            {
                // No logging settings: the given level and the default size stand.
            }

            FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ixvevo", "Logs", fileName);
        }

        public string FilePath { get; }

        public override void Write(Level level, string message)
        {
            // Entering and leaving a function are verbose entries.
            var effective = level <= Level.TraceOut ? Level.Verbose : level;
            if (effective < m_MinLevel || m_MinLevel == Level.Never)
            {
                return;
            }

            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}",
                DateTime.Now, level, m_AppName, message, Environment.NewLine);
            lock (s_Lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    var file = new FileInfo(FilePath);
                    if (file.Exists && file.Length > m_MaxSize)
                    {
                        file.Delete();
                    }

                    File.AppendAllText(FilePath, line);
                }
                catch (IOException)
                {
                    // Logging never stops the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
