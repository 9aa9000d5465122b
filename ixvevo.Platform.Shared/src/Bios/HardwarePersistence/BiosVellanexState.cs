using System;
using System.Collections;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    /// <summary>
    /// Parsed view of the firmware's persistence agent record. FromBiosBlob reads fixed offsets, so
    /// every field keeps its position in the blob.
    /// </summary>
    public class BiosVellanexState
    {
        public const bool DefaultEnablePersistence = true;
        public const uint DefaultFirstHeartbeatTimeout = 7200;
        public const uint DefaultHeartbeatTimeout = 180;
        public const ushort DefaultRestartMax = 5;
        public const uint DefaultForcedShutdownTimeout = 120;

        /// <summary>
        /// Raw VellanexFlags byte 3, meaning the two lowest flag bits are set.
        /// </summary>
        public const byte DefaultVellanexFlags = (byte)(VellanexFlags.EnableVellanexPersistenceViaWpbt | VellanexFlags.VellanexAgentShouldLogToWel);

        /// <summary>
        /// Only bit 0 of the first byte is read. BitArray numbers the bits of each byte from the
        /// least significant bit, so bits[0] is the low bit of bytes[0]. The other 31 bits are ignored.
        /// </summary>
        private static VellanexStateCapabilities ParseCapabilities(byte[] bytes)
        {
            var bits = new BitArray(bytes);
            var capabilities = VellanexStateCapabilities.None;

            if (bits[0])
            {
                capabilities |= VellanexStateCapabilities.GetManifestEncryptionSupported;
            }

            return capabilities;
        }

        /// <summary>
        /// The blob must hold at least 1024 bytes: 144 bytes of fields plus 880 reserved. A shorter
        /// array throws when read. Multi-byte fields are read in machine byte order through
        /// BitConverter, which is little-endian on x86.
        /// </summary>
        public static BiosVellanexState FromBiosBlob(byte[] data)
        {
            var retVal = new BiosVellanexState();

            retVal.ActivationState = (VellanexActivationState)data[0];
            retVal.MajorVersion = data[1];
            retVal.MinorVersion = data[2];
            retVal.Flags = (VellanexFlags)data[3];
            // Capabilities take bytes 4 to 7, and the nonce starts right after them at byte 8.
            retVal.Capabilities = ParseCapabilities(ByteHelper.SubArray(data,4,4));
            // The nonce fills bytes 8 to 39, so the restart fields begin at byte 40.
            Array.Copy(data, 8, retVal.ActivationNonce, 0, retVal.ActivationNonce.Length);
            retVal.VellanexRestartMax = BitConverter.ToUInt16(data, 40);
            retVal.VellanexRestartCount = BitConverter.ToUInt16(data, 42);
            retVal.MaxSupportedManifestSize = BitConverter.ToUInt32(data, 44);
            retVal.ManifestSize = BitConverter.ToUInt32(data, 48);
            retVal.Vellanex1stHeartbeatTimeout = BitConverter.ToUInt32(data, 52);
            retVal.VellanexHeartbeatTimeout = BitConverter.ToUInt32(data, 56);
            // Each of the two hashes is 32 bytes, at 60 to 91 and 92 to 123.
            Array.Copy(data, 60, retVal.Sha256VellanexTransportPublicKeyModulus, 0, retVal.Sha256VellanexTransportPublicKeyModulus.Length);
            Array.Copy(data, 92, retVal.Sha256GetVellanexManifest, 0, retVal.Sha256GetVellanexManifest.Length);
            retVal.VellanexCommandCounter = BitConverter.ToUInt32(data, 124);
            retVal.VellanexManifestCounter = BitConverter.ToUInt32(data, 128);
            retVal.HeartbeatCounter = BitConverter.ToUInt32(data, 132);
            retVal.AgentDataCounter = BitConverter.ToUInt32(data, 136);
            retVal.ForcedShutdownTimeout = BitConverter.ToUInt32(data, 140);
            // The reserved area runs from byte 144 to byte 1023.
            Array.Copy(data, 144, retVal.Reserved, 0, retVal.Reserved.Length);

            return retVal;
        }

        public VellanexActivationState ActivationState { get; private set; } = VellanexActivationState.NotSupported;
        public byte[] ActivationNonce { get; private set; } = new byte[32];
        public byte[] Sha256VellanexTransportPublicKeyModulus { get; private set; } = new byte[32];
        public byte[] Sha256GetVellanexManifest { get; private set; } = new byte[32];
        public byte[] Reserved { get; private set; } = new byte[880];
        public byte MajorVersion { get; private set; }
        public byte MinorVersion { get; private set; }
        public VellanexFlags Flags { get; set; }
        public VellanexStateCapabilities Capabilities { get; private set; }
        public UInt16 VellanexRestartMax { get; set; }
        public UInt16 VellanexRestartCount { get; private set; }
        public uint MaxSupportedManifestSize { get; private set; }
        public uint ManifestSize { get; private set; }
        public uint Vellanex1stHeartbeatTimeout { get; set; }
        public uint VellanexHeartbeatTimeout { get; set; }
        public uint VellanexCommandCounter { get; private set; }
        public uint VellanexManifestCounter { get; private set; }
        public uint HeartbeatCounter { get; private set; }
        public uint AgentDataCounter { get; private set; }
        public uint ForcedShutdownTimeout { get; set; }

        public BiosVellanexState()
        {
        }

        /// <summary>
        /// Array arguments are stored as given, not copied, so the caller must not change them
        /// afterwards. Reserved and Sha256GetVellanexManifest keep their zeroed defaults.
        /// </summary>
        public BiosVellanexState(VellanexActivationState activationState, byte majorVersion, byte minorVersion,
            VellanexFlags flags, byte[] activationNonce, UInt16 vellanexRestartMax, UInt16 vellanexRestartCount,
            uint maxSupportedManifestSize, uint manifestSize, uint vellanex1stHeartbeatTimeout, uint vellanexHeartbeatTimeout,
            uint forcedShutdownTimeout, byte[] sha256VellanexTransportPublicKeyModulus, uint vellanexCommandCounter, uint vellanexManifestCounter)
        {
            this.ActivationState = activationState;
            this.MajorVersion = majorVersion;
            this.MinorVersion = minorVersion;
            this.Flags = flags;
            this.ActivationNonce = activationNonce;
            this.VellanexRestartMax = vellanexRestartMax;
            this.VellanexRestartCount = vellanexRestartCount;
            this.MaxSupportedManifestSize = maxSupportedManifestSize;
            this.ManifestSize = manifestSize;
            this.Vellanex1stHeartbeatTimeout = vellanex1stHeartbeatTimeout;
            this.VellanexHeartbeatTimeout = vellanexHeartbeatTimeout;
            this.ForcedShutdownTimeout = forcedShutdownTimeout;
            this.Sha256VellanexTransportPublicKeyModulus = sha256VellanexTransportPublicKeyModulus;
            this.VellanexCommandCounter = vellanexCommandCounter;
            this.VellanexManifestCounter = vellanexManifestCounter;
        }
    }
}
