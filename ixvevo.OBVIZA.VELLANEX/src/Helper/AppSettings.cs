using ixvevo.Platform.Shared.Helper;
using System;

namespace ixvevo.OBVIZA.VELLANEX.Helper
{
    /// <summary>
    /// Registry-backed settings of the plug-in under its own key in the machine hive.
    /// </summary>
    public abstract class AppSettings
    {
        // Registry settings
        private const String RegistryKey = @"Software\HP\VELLANEX";
        private const String EmulationValue = "Emulation";

        /// <summary>
        /// Any failure to open or read the key, including a missing key, yields defaultValue
        /// instead of throwing.
        /// </summary>
        private static Boolean Get(String name, Boolean defaultValue)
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

        public static Boolean Emulation
        {
            get
            {
                // Only non-signed assemblies will accept to run with emulation
                return !SecurityHelper.CurrentAssemblyIsSigned && Get(EmulationValue, false);
            }
        }
    }
}
