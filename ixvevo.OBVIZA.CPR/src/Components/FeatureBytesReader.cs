/*
 * Reads one BIOS setting through WMI and returns its value as a string. It searches the BIOS
 * settings namespace for a setting whose name contains the feature-byte text and returns the first
 * match. The result is empty if nothing matches or the query fails.
 */
using ixvevo.OBVIZA.CPR.Helper;
using System;
using System.Management;

namespace ixvevo.OBVIZA.CPR.Components
{
    public static class FeatureBytesReader
    {
        public static string Get()
        {
            Logging.HpLogger.Log.TraceIn();
            string value = string.Empty;

            try
            {
                using (var searcher = new ManagementObjectSearcher(s_ScopePath, s_Query))
                {
                    // The WQL LIKE filter already narrows the results. The Contains check runs
                    // again in code, and the loop stops at the first match, so only one value is
                    // returned when several settings match.
                    foreach (var setting in searcher.Get())
                    {
                        if (setting["Name"].ToString().Contains(s_FeatureBytesSetting))
                        {
                            // A null Name or Value throws here. The catch below handles it, and
                            // the method then returns what value holds at that point, which is
                            // empty unless it was already assigned.
                            value = setting.GetPropertyValue("Value").ToString();
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.HpLogger.Log.Exception(ex, "VELLANEX Exception");
            }
            finally
            {
                Logging.HpLogger.Log.TraceOut();
            }

            return value;
        }
                
        private const string s_ScopePath = @"\\.\root\HP\InstrumentedBIOS";
        private const string s_FeatureBytesSetting = "Feature Byte";
        /// <summary>
        /// Embeds the setting name in a LIKE pattern with wildcards on both sides, which matches
        /// any setting name that contains it.
        /// </summary>
        private static readonly string s_Query = $"SELECT * FROM HP_BIOSSetting WHERE Name LIKE '%{s_FeatureBytesSetting}%'";
    }
}
