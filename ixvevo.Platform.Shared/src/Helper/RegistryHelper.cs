using System;
using Microsoft.Win32;

namespace ixvevo.Platform.Shared.Helper
{
    /// <summary>
    /// Opens a key of the machine or the user hive for reading, or creates it for writing.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Creates the key and any missing parents, opened for writing; the caller must dispose the
        /// result to close the key.
        /// </summary>
        public static IRegistryWriter LocalMachine(string keyName)
        {
            return new RegistryAccess(Registry.LocalMachine.CreateSubKey(keyName));
        }

        /// <summary>
        /// Throws when the key does not exist.
        /// </summary>
        public static IRegistryReader LocalMachineRead(string keyName)
        {
            return new RegistryAccess(Open(Registry.LocalMachine, keyName));
        }

        public static IRegistryWriter CurrentUser(string keyName)
        {
            return new RegistryAccess(Registry.CurrentUser.CreateSubKey(keyName));
        }

        public static IRegistryReader CurrentUserRead(string keyName)
        {
            return new RegistryAccess(Open(Registry.CurrentUser, keyName));
        }

        /// <summary>
        /// OpenSubKey returns null for a missing key; throwing here keeps a null key out of
        /// RegistryAccess.
        /// </summary>
        private static RegistryKey Open(RegistryKey hive, string keyName)
        {
            var key = hive.OpenSubKey(keyName, false);
            if (key == null)
            {
                throw new InvalidOperationException("Registry key not found: " + keyName);
            }

            return key;
        }

        private sealed class RegistryAccess : IRegistryWriter
        {
            private readonly RegistryKey m_Key;

            public RegistryAccess(RegistryKey key)
            {
                m_Key = key;
            }

            public bool Get(string name, bool defaultValue)
            {
                // Any nonzero DWORD reads as true.
                return Get(name, defaultValue ? 1u : 0u) != 0;
            }

            public uint Get(string name, uint defaultValue)
            {
                var value = m_Key.GetValue(name);
                // GetValue returns a DWORD as int; the unchecked cast keeps the bits, so a stored
                // -1 reads as 4294967295. Other kinds give the default.
                return value is int ? unchecked((uint)(int)value) : defaultValue;
            }

            public string Get(string name, string defaultValue)
            {
                return m_Key.GetValue(name) as string ?? defaultValue;
            }

            public byte[] Get(string name, byte[] defaultValue)
            {
                return m_Key.GetValue(name) as byte[] ?? defaultValue;
            }

            public bool Set(string name, bool value)
            {
                return Set(name, value ? 1u : 0u);
            }

            public bool Set(string name, uint value)
            {
                // Same bit pattern on the way in: 4000000000 is stored as -294967296 and reads
                // back unchanged.
                return Write(name, unchecked((int)value), RegistryValueKind.DWord);
            }

            public bool Set(string name, string value)
            {
                return Write(name, value, RegistryValueKind.String);
            }

            public bool Set(string name, byte[] value)
            {
                return Write(name, value, RegistryValueKind.Binary);
            }

            public void DeleteSubKey(string keyName)
            {
                // false: a missing subkey is not an error.
                m_Key.DeleteSubKeyTree(keyName, false);
            }

            public void DeleteValue(string name)
            {
                m_Key.DeleteValue(name, false);
            }

            public void Dispose()
            {
                m_Key.Dispose();
            }

            /// <summary>
            /// Access denied, a null value or any other failure becomes false instead of an
            /// exception.
            /// </summary>
            private bool Write(string name, object value, RegistryValueKind kind)
            {
                try
                {
                    m_Key.SetValue(name, value, kind);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
