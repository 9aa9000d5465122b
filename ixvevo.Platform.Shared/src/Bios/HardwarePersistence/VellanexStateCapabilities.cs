/*
 * Flags for optional VELLANEX state features; only bit 0 has a name.
 */
using System;

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    [Flags]
    public enum VellanexStateCapabilities : uint
    {
        None = 0u,
        GetManifestEncryptionSupported = 0x00000001
    }
}
