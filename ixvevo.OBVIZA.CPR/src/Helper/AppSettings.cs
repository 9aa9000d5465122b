/*
 * Reads and writes a few application settings kept as registry values under one fixed key path.
 * Machine-wide values go through RegistryHelper.LocalMachine and LocalMachineRead, while
 * CustomKeyPath goes through the CurrentUser pair under the same path. Each accessor opens and
 * disposes its own reader or writer, so no handle is shared between calls. Reads swallow every
 * exception and fall back to the caller's default, whereas writes let exceptions reach the caller.
 */
using ixvevo.Platform.Shared.Helper;
using System;

namespace ixvevo.OBVIZA.CPR.Helper
{
    public abstract class AppSettings
    {
        // Registry settings
        private const String RegistryKey = @"Software\HP\HP Cloud Platform Recovery";
        private const String EmulationValue = "Emulation";
        private const String CustomKeyPathValue = "CustomKeyPath";
        private const String CustomInformationValue = "CustomInformation";
        
        private static void Set(String name, Boolean value)
        {
            using (IRegistryWriter writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                writer.Set(name, value);
            }
        }

        private static Boolean Get(String name, Boolean defaultValue)
        {
            // Any failure, not only a missing key, ends up returning defaultValue.
            try
            {
                using (IRegistryReader reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                // No registry found, return default
            }
            return defaultValue;
        }

        private static void Set(String name, String value)
        {
            using (IRegistryWriter writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                // A null string removes the value instead of storing it, so a later Get returns
                // its default again.
                if (value == null)
                {
                    writer.DeleteValue(name);
                    return;
                }

                writer.Set(name, value);
            }
        }

        private static String Get(String name, String defaultValue)
        {
            try
            {
                using (IRegistryReader reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                // No registry found, return default
            }
            return defaultValue;
        }

        private static void Set(String name, Byte[] value)
        {
            using (IRegistryWriter writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                // Same null-means-delete rule as the String overload.
                if (value == null)
                {
                    writer.DeleteValue(name);
                    return;
                }

                writer.Set(name, value);
            }
        }

        private static Byte[] Get(String name, Byte[] defaultValue)
        {
            try
            {
                using (IRegistryReader reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                // No registry found, return default
            }
            return defaultValue;
        }

        // User specific local settings
        private static void LocalSet(String name, String value)
        {
            // There is no null check here, so the value, null included, goes straight to
            // writer.Set.
            using (IRegistryWriter writer = RegistryHelper.CurrentUser(RegistryKey))
            {
                writer.Set(name, value);
            }
        }

        private static String LocalGet(String name, String defaultValue)
        {
            try
            {
                using (IRegistryReader reader = RegistryHelper.CurrentUserRead(RegistryKey))
                {
                    return reader.Get(name, defaultValue);
                }
            }
            catch
            {
                // No registry found, return default
            }
            return defaultValue;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: when the assembly is signed, the registry is never read
        /// and the result is false whatever is stored.
        /// </summary>
        public static Boolean Emulation
        {
            get
            {
                // Only non-signed assemblies will accept to run with emulation
                return !SecurityHelper.CurrentAssemblyIsSigned && Get(EmulationValue, false);
            }
        }

        public static String CustomKeyPath
        {
            get
            {
                // The default is null, so callers see null when the value is absent or unreadable.
                return LocalGet(CustomKeyPathValue, null);
            }
            set
            {
                LocalSet(CustomKeyPathValue, value);
            }
        }

        public static Byte[] CustomInformation
        {
            get
            {
                // The cast picks the Byte[] overload, because a bare null would be ambiguous
                // between the String and Byte[] Get overloads.
                return Get(CustomInformationValue, (Byte[])null);
            }
            set
            {
                // Assigning null deletes the registry value through Set(String, Byte[]).
                Set(CustomInformationValue, value);
            }
        }
    }
}
