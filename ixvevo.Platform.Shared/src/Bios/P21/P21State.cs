/*
 * Turns a fixed-layout BIOS blob of at least 1024 bytes into a state object holding provisioning
 * state, version bytes, capability flags, a counter and four fixed-size byte regions, or builds
 * one directly from supplied values. FromBiosBlob reads each field at a fixed offset and hands the
 * capability word to ParseCapabilities. All properties have private setters, so an instance
 * changes only through FromBiosBlob or a constructor.
 */
using System;
using System.Collections;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.Platform.Shared.Bios.P21
{
    public class P21State
    {
        /// <summary>
        /// Stays NotSupported only when the parameterless constructor is used on its own, because
        /// FromBiosBlob always overwrites it from byte 0.
        /// </summary>
        public P21ProvisionState ProvisionState { get; private set; } = P21ProvisionState.NotSupported;
        public byte MajorVersion { get; private set; }
        public byte MinorVersion { get; private set; }
        public byte ByteReserved { get; private set; }
        public P21StateCapabilities Capabilities { get; private set; }
        public uint P21Counter { get; private set; }
        public byte[] Reserved1 { get; private set; } = new byte[28];
        public byte[] P21Sign { get; private set; } = new byte[256];
        public byte[] P21Kek { get; private set; } = new byte[256];
        public byte[] Reserved2 { get; private set; } = new byte[472];

        /// <summary>
        /// Layout: bytes 0-3 are the header bytes, 4-7 capabilities, 8-11 counter, then regions of
        /// 28, 256, 256 and 472 bytes at offsets 12, 40, 296 and 552, ending at 1024. A shorter
        /// array makes the indexer or Array.Copy throw, and any bytes past 1024 are ignored.
        /// </summary>
        public static P21State FromBiosBlob(byte[] data)
        {
            var state = new P21State();
            state.ProvisionState = (P21ProvisionState)data[0];
            state.MajorVersion = data[1];
            state.MinorVersion = data[2];
            state.ByteReserved = data[3];

            state.Capabilities = ParseCapabilities(ByteHelper.SubArray(data, 4, 4));

            // Read in host byte order, so on a little-endian machine byte 8 is the lowest byte of
            // the counter.
            state.P21Counter = BitConverter.ToUInt32(data, 8);
            Array.Copy(data, 12, state.Reserved1, 0, state.Reserved1.Length);
            Array.Copy(data, 40, state.P21Sign, 0, state.P21Sign.Length);
            Array.Copy(data, 296, state.P21Kek, 0, state.P21Kek.Length);
            Array.Copy(data, 552, state.Reserved2, 0, state.Reserved2.Length);

            return state;
        }

        /// <summary>
        /// BitArray numbers bits from the least significant bit of the first byte, and only bits 0
        /// and 1 are tested, so byte 4 = 0x03 sets both flags, 0x02 sets PlatformRecoveryEnabled
        /// alone, and all other bits are dropped.
        /// </summary>
        private static P21StateCapabilities ParseCapabilities(byte[] b)
        {
            var bits = new BitArray(b);
            var results = P21StateCapabilities.None;

            if (bits.Get(0))
            {
                results |= P21StateCapabilities.VellanexEnabled;
            }

            if (bits.Get(1))
            {
                results |= P21StateCapabilities.PlatformRecoveryEnabled;
            }

            return results;
        }

        public P21State()
        {
        }

        /// <summary>
        /// The signing and key-encryption arrays are stored by reference. ByteReserved, Reserved1
        /// and Reserved2 keep their defaults of zero and zero-filled arrays.
        /// </summary>
        public P21State(uint p21Counter, P21ProvisionState provisionState, byte majorVersion, byte minorVersion,
            P21StateCapabilities capabilities, byte[] provisioningNonce, byte[] p21SignMod, byte[] p21KekMod)
        {
            this.P21Counter = p21Counter;
            this.ProvisionState = provisionState;
            this.MajorVersion = majorVersion;
            this.MinorVersion = minorVersion;
            this.Capabilities = capabilities;
            this.P21Sign = p21SignMod;
            this.P21Kek = p21KekMod;
        }
    }
}
