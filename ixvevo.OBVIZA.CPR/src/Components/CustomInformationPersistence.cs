/*
 * Stores a UTF-8 text value in AppSettings.CustomInformation encrypted with the Windows data
 * protection API, and reads it back decrypted. Set encrypts and stores, Get decrypts, and Clear
 * drops the stored bytes. All three share the same entropy bytes and machine scope, so a value can
 * only be read back with the settings they hold here. Every call logs trace entry and exit, and
 * errors are logged rather than thrown.
 */
using ixvevo.OBVIZA.CPR.Helper;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ixvevo.OBVIZA.CPR.Components
{
    static class CustomInformationPersistence
    {
        /// <summary>
        /// Returns an empty string when nothing is stored or when decryption fails, so callers
        /// cannot tell an empty value from a missing or unreadable one.
        /// </summary>
        public static string Get()
        {
            Logging.HpLogger.Log.TraceIn();
            string customInformation = string.Empty;

            try
            {
                if (AppSettings.CustomInformation != null)
                {
                    // Unprotect needs the same entropy bytes and scope that Set passed to Protect.
                    // With machine scope the stored bytes can only be decrypted on the machine
                    // that encrypted them.
                    byte[] plainBytes = ProtectedData.Unprotect(AppSettings.CustomInformation, s_Entropy, DataProtectionScope.LocalMachine);
                    customInformation = Encoding.UTF8.GetString(plainBytes);
                    Logging.HpLogger.Log.Verbose("Custom Information Get");
                }
                else
                {
                    Logging.HpLogger.Log.Verbose("Custom Information Get - Failed");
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

            return customInformation;
        }

        /// <summary>
        /// A null argument is only logged and leaves the stored value as it was. Use Clear to
        /// remove it.
        /// </summary>
        public static void Set(string customInformation)
        {
            Logging.HpLogger.Log.TraceIn();

            try
            {
                if (customInformation != null)
                {
                    byte[] encodedBytes = Encoding.UTF8.GetBytes(customInformation);
                    AppSettings.CustomInformation = ProtectedData.Protect(encodedBytes, s_Entropy, DataProtectionScope.LocalMachine);
                    Logging.HpLogger.Log.Verbose("Custom Information Set");
                }
                else
                {
                    Logging.HpLogger.Log.Verbose("Custom Information Set - Failed");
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
        }

        public static void Clear()
        {
            Logging.HpLogger.Log.TraceIn();

            try
            {
                // After this, Get takes its null branch and returns an empty string.
                AppSettings.CustomInformation = null;
            }
            catch (Exception ex)
            {
                Logging.HpLogger.Log.Exception(ex, "VELLANEX Exception");
            }
            finally
            {
                Logging.HpLogger.Log.TraceOut();
            }
        }

        /// <summary>
        /// Extra entropy mixed into both Protect and Unprotect. Changing these bytes makes values
        /// that are already stored unreadable, and Get then returns an empty string.
        /// </summary>
        private static readonly byte[] s_Entropy = System.Text.Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER");
    }
}
