using System;

namespace ixvevo.Platform.Shared.Helper
{
    /// <summary>
    /// Common interface for read&amp;write access to registry settings for clients and servers.
    /// </summary>
    /// <remarks>
    /// This interface is optimized for write access to registry settings, but it also allows
    /// the client to read and then later modify the given settings.
    /// There is no idea behind a read only interface, as this also played within this area
    /// the client already has enough information!
    /// </remarks>
    public interface IRegistryWriter : IRegistryReader, IDisposable
    {
        /// <summary>
        /// Each Set returns a bool for success; callers should check it, since nothing is thrown on
        /// failure here.
        /// </summary>
        bool Set(string name, bool value);
        bool Set(string name, uint value);
        bool Set(string name, string value);
        bool Set(string name, byte[] value);

        /// <summary>
        /// DeleteSubKey takes a key name while DeleteValue takes a value name; they act on
        /// different registry objects.
        /// </summary>
        void DeleteSubKey(string keyName);
        void DeleteValue(string name);
    }
}
