/*
 * Declares reading a manifest from a file path or from raw bytes, and writing it back to bytes or,
 * temporarily, to a file.
 */
using System;
using ixvevo.OBVIZA.VELLANEX.Data;

namespace ixvevo.OBVIZA.VELLANEX.Components
{
    public interface IManifestManager
    {
        ManifestObject Read(string filepath);
        ManifestObject Read(byte[] contents);
        byte[] Write(ManifestObject manifestObject);

        [Obsolete("THIS WILL BE REMOVED - TEMP USE ONLY", false)]
        void Write(ManifestObject manifestObject, string filepath);
    }
}
