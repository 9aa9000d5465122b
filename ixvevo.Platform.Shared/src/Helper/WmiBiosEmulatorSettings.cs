namespace ixvevo.Platform.Shared.Helper
{
    /// <summary>
    /// What the emulated firmware keeps, in the registry under HKLM\Software\HP\BiosEmulator, so
    /// that separate runs see one firmware. A tester sets BiosPassword there (empty: no password).
    /// </summary>
    public static class WmiBiosEmulatorSettings
    {
        /// <summary>
        /// Under HKLM, so writing needs rights to that hive; a 32-bit process on 64-bit Windows
        /// sees the WOW6432Node copy of this key.
        /// </summary>
        private const string RegistryKey = @"Software\HP\BiosEmulator";
        /// <summary>
        /// The value names are the stored state; renaming one leaves the old value behind and reads
        /// the default.
        /// </summary>
        private const string BiosPasswordValue = "BiosPassword";
        private const string PasswordTriesLeftValue = "PasswordTriesLeft";

        public static string BiosPassword
        {
            get { return Get(BiosPasswordValue, string.Empty); }
            set { Set(BiosPasswordValue, value); }
        }

        public static uint PasswordTriesLeft
        {
            // Until a value is written, a run starts with AttemptCounterDefault (3) attempts.
            get { return Get(PasswordTriesLeftValue, AttemptCounterDefault); }
            set { Set(PasswordTriesLeftValue, value); }
        }

        internal const uint AttemptCounterDefault = 3;

        /// <summary>
        /// The firmware's P21, CPR and VELLANEX state blobs as its GetState commands answer them
        /// (null: a fresh firmware).
        /// </summary>
        internal static byte[] P21StateBlob
        {
            get { return Get("P21State", (byte[])null); }
            set { Set("P21State", value); }
        }

        internal static byte[] CprStateBlob
        {
            get { return Get("CprState", (byte[])null); }
            set { Set("CprState", value); }
        }

        internal static byte[] VellanexStateBlob
        {
            get { return Get("VellanexState", (byte[])null); }
            set { Set("VellanexState", value); }
        }

        /// <summary>
        /// The stored VELLANEX manifest, exactly as sent; while one is being sent, the received
        /// SendManifestInfoCommand and the data so far.
        /// </summary>
        internal static byte[] Manifest
        {
            get { return Get("Manifest", (byte[])null); }
            set { Set("Manifest", value); }
        }

        internal static byte[] PendingManifestInfo
        {
            get { return Get("PendingManifestInfo", (byte[])null); }
            set { Set("PendingManifestInfo", value); }
        }

        internal static byte[] PendingManifest
        {
            get { return Get("PendingManifest", (byte[])null); }
            set { Set("PendingManifest", value); }
        }

        /// <summary>
        /// Reads never throw: a missing key, a missing value of that kind or any registry failure
        /// gives the default.
        /// </summary>
        internal static string Get(string name, string defaultValue)
        {
            try
            {
                using (var reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        internal static uint Get(string name, uint defaultValue)
        {
            try
            {
                using (var reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        internal static byte[] Get(string name, byte[] defaultValue)
        {
            try
            {
                using (var reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Writes do not catch: CreateSubKey throwing, for example without write access to HKLM,
        /// reaches the caller.
        /// </summary>
        internal static void Set(string name, string value)
        {
            using (var writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                writer.Set(name, value);
            }
        }

        internal static void Set(string name, uint value)
        {
            using (var writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                writer.Set(name, value);
            }
        }

        internal static void Set(string name, byte[] value)
        {
            using (var writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                // null deletes the value, so the next read returns the null default of a fresh
                // firmware.
                if (value == null)
                {
                    writer.DeleteValue(name);
                    return;
                }

                writer.Set(name, value);
            }
        }
    }
}
