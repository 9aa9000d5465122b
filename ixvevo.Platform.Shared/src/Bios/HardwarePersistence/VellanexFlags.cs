/*
 * Packs several VELLANEX options into one byte, where some members are zero-valued names for the
 * default choice of a bit or field.
 */
using System;

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    [Flags]
    public enum VellanexFlags : byte
    {
        None = 0,
        EnableVellanexPersistenceViaWpbt    = 0x01,
        VellanexAgentShouldLogToWel         = 0x02,

        /// <summary>
        /// The Yes member is 0, so HasFlag always returns true for it; only whether bit 0x04 is set
        /// decides the choice.
        /// </summary>
        BiosDisplayPostMessageForHeartbeatFailureYes = 0x0,
        BiosDisplayPostMessageForHeartbeatFailureNo  = 0x04,

        EcHeartbeatFailureWmiEventDataSyncAuditAndDisplayPopup = 0x0,
        EcHeartbeatFailureWmiEventDataSyncAuditOnly = 0x08,

        /// <summary>
        /// Bits 0x10 and 0x20 form a two-bit field: mask with the BitMask member and compare, e.g.
        /// 0x35 &amp; 0x30 gives 0x30, the Reserved value.
        /// </summary>
        PostHeartbeatTimeoutPpiAuthenticationNoAuthentication          = 0x00,
        PostHeartbeatTimeoutPpiAuthenticationBiosAdminPassword         = 0x10,
        PostHeartbeatTimeoutPpiAuthenticationPowerOnBiosAdminPassword  = 0x20,
        PostHeartbeatTimeoutPpiAuthenticationReserved                  = 0x30,
        PostHeartbeatTimeoutPpiAuthenticationBitMask                   = 0x30,

        ManifestEncryptedOnReturn = 0x40,

        /// <summary>
        /// Of was reserved in the version 0.94 specification.
        /// </summary>
        Reserved  = 0x80
    }
}
