using System;

namespace ixvevo.Platform.Shared.Helper
{
    /// <summary>
    /// Common interface for read&amp;write access to registry settings for clients and servers.
    /// </summary>
    /// <remarks>
    /// This interface is optimized for write access to registry settings, but it also allows
    /// the client to read and then later modify the given settings.
    /// There is no idea behind a read only interface, as this still played within this area
    /// the client already has enough information!
    /// </remarks>
    public interface IRegistryReader : IDisposable
    {
        /// <summary>
        /// Each overload returns defaultValue when the value cannot be read, so the overload is
        /// chosen by the type of that default.
        /// </summary>
        bool   Get(string name, bool defaultValue);
        uint   Get(string name, uint defaultValue);
        string Get(string name, string defaultValue);
        /// <summary>
        /// Passing null for defaultValue makes this call ambiguous between the string and byte[]
        /// overloads, so it has to be cast.
        /// </summary>
        byte[] Get(string name, byte[] defaultValue);
    }
}
