namespace ixvevo.Platform.Shared.Logging
{
    /// <summary>
    /// The shared library's own log.
    /// </summary>
    static class HpLogger
    {
        /// <summary>
        /// Runs once, on first use of Log; every entry then goes to one file listener.
        /// </summary>
        static HpLogger()
        {
            Log = new hpLog();
            Log.Listeners.Add(new LogListenerFile(Level.Verbose, "HP Platform Shared", "MinLogLevel-File", "HpPlatformShared.log", "MaxLogSize-File"));
        }

        public static hpLog Log { get; private set; }
    }
}
