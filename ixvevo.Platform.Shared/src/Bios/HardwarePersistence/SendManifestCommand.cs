using System;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.Platform.Shared.Bios.HardwarePersistence
{
    public class SendManifestCommand
    {
        public UInt16 VellanexCommandWmiKind;
        public Int32 TimeStamp;
        public byte[] Manifest;

        /// <summary>
        /// Layout: 2 bytes of kind, 4 bytes of timestamp, 2 bytes of size, then the manifest, all
        /// in machine byte order. A 100-byte manifest gives 108 bytes.
        /// </summary>
        public byte[] GetBytes()
        {
            if (Manifest == null)
            {
                throw new Exception("Manifest cannot be null");
            }

            var vellanexCommandWmiKindBytes = BitConverter.GetBytes(VellanexCommandWmiKind);
            var timeStampBytes = BitConverter.GetBytes(TimeStamp);
            // The size is cast to 16 bits, so a manifest over 65535 bytes records a wrapped length
            // while the full manifest is still appended.
            var manifestSizeBytes = BitConverter.GetBytes((UInt16)Manifest.Length);

            return ByteHelper.Combine(vellanexCommandWmiKindBytes, timeStampBytes, manifestSizeBytes, Manifest);
        }
    }
}
