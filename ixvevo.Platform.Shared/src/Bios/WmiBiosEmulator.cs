// Stand-in for the firmware (the BIOS WMI interface), used only in emulation.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using ixvevo.Platform.Shared.Bios.Auth;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace ixvevo.Platform.Shared.Bios
{
    /// <summary>
    /// Stands in for the firmware (the BIOS WMI interface) in emulation (SystemInterface.EmulationEnabled).
    /// It parses each command, keeps the P21, CPR and VELLANEX state and the stored manifest in
    /// WmiBiosEmulatorSettings (registry), checks signatures against the public keys it was given and
    /// counters against the ones it keeps, and answers the blobs the FromBiosBlob readers read.
    /// A signed command arrives as the 256-byte signature followed by the command bytes.
    /// </summary>
    internal sealed class WmiBiosEmulator : IBiosWmiInterface
    {
        /// <summary>
        /// Length in bytes of an RSA modulus and of a signature (2048-bit keys). A signed command
        /// begins with these 256 bytes.
        /// </summary>
        private const int SignatureSize = 256;
        /// <summary>
        /// Offsets in the P21 state blob. The sign key modulus sits at 40 and the KEK modulus at 40
        /// + 256 = 296, back to back.
        /// </summary>
        private const int SignOffset = 40;
        private const int KekOffset = 296;
        /// <summary>
        /// The largest part of the manifest GetManifest answers per call.
        /// </summary>
        private const int ManifestChunkSize = 4096;
        /// <summary>
        /// Reported as the maximum manifest size in a fresh VELLANEX state (65535 bytes).
        /// </summary>
        private const uint MaxSupportedManifestSize = ushort.MaxValue;

        public bool SupportedSystem => true;

        public int ExecuteWmiMethod(BiosCommands cmd, uint cmdType, uint sizeIn, SizeOut sizeOut, out BiosReturnCode returnCode, byte[] dataIn,
                                    out byte[] dataOut)
        {
            HpLogger.Log.TraceIn();
            byte[] reply = null;
            try
            {
                // A null dataIn counts as empty. Only the first sizeIn bytes are parsed.
                var data = ByteHelper.SubArray(dataIn ?? new byte[0], 0, (int)sizeIn);
                returnCode = cmd == BiosCommands.P21 ? Execute(cmdType, data, ref reply) : BiosReturnCode.InvalidCommand;
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "BIOS emulator");
                returnCode = BiosReturnCode.Exception;
            }

            dataOut = null;
            // The reply is cut or zero-padded to the size the caller asked for. SIZE_0 returns
            // nothing. The outcome is always in returnCode, and the method always returns 0.
            if (reply != null && sizeOut != SizeOut.SIZE_0)
            {
                dataOut = new byte[(int)sizeOut];
                Array.Copy(reply, dataOut, Math.Min(reply.Length, dataOut.Length));
            }

            HpLogger.Log.TraceOut($"Command type 0x{cmdType:X2}: {returnCode}");
            return 0;
        }

        private static BiosReturnCode Execute(uint cmdType, byte[] data, ref byte[] reply)
        {
            // P21, CPR and VELLANEX command types share this switch, so their numeric values must
            // all differ or it will not compile.
            switch (cmdType)
            {
                case (uint)P21CommandType.GetP21State:
                    reply = P21Blob;
                    return BiosReturnCode.Success;
                case (uint)P21CommandType.ProvisionKekCertificate:
                    return ProvisionKekCertificate(data);
                case (uint)P21CommandType.UpdateDeprovisionP21SignPublicKey:
                    return UpdateSignKey(data);
                case (uint)CprCommandType.GetCprState:
                    reply = CprBlob;
                    return BiosReturnCode.Success;
                case (uint)CprCommandType.ConfigureCpr:
                    return ConfigureCpr(data);
                case (uint)CprCommandType.ProvisionOsImage:
                    return ProvisionOsImage(data);
                case (uint)CprCommandType.DeprovisionCpr:
                    return DeprovisionCpr(data);
                case (uint)VellanexCommandType.GetState:
                    reply = VellanexStateReply();
                    return BiosReturnCode.Success;
                case (uint)VellanexCommandType.GetManifest:
                    return GetManifest(data, ref reply);
                case (uint)VellanexCommandType.VellanexProvision:
                    return VellanexProvision(data);
                case (uint)VellanexCommandType.VellanexCommand:
                    return VellanexCommand(data);
                case (uint)VellanexCommandType.SendManifestInfo:
                    return SendManifestInfo(data);
                case (uint)VellanexCommandType.SendManifestData:
                    return SendManifestData(data);
                default:
                    return BiosReturnCode.InvalidCommandType;
            }
        }

        /// <summary>
        /// Data: password length (ushort), the BIOS admin password (UTF-8), the KEK certificate (DER).
        /// NotProvisioned or ProvisioningInProgress -> ProvisioningInProgress with the KEK modulus stored.
        /// </summary>
        private static BiosReturnCode ProvisionKekCertificate(byte[] data)
        {
            var p21 = P21Blob;
            // Only a completed provisioning is refused, so an unfinished one can be repeated with
            // a new KEK.
            if ((P21ProvisionState)p21[0] == P21ProvisionState.Provisioned)
            {
                return BiosReturnCode.P21AlreadyProvisioned;
            }

            // Example: password "abc" is sent as 03 00 'a' 'b' 'c', and the certificate starts at
            // byte 5.
            var passwordSize = BitConverter.ToUInt16(data, 0);
            var password = Encoding.UTF8.GetString(data, 2, passwordSize);
            var auth = new BiosAuthEmulator();
            // When no BIOS password is set, any password is accepted.
            if (auth.IsPasswordSet() && !auth.VerifyPassword(password))
            {
                // A wrong password uses up one of the attempts AttemptCounter keeps.
                AttemptCounter.Decrement();
                return BiosReturnCode.AuthenticationFailed;
            }

            var certificate = new X509CertificateParser().ReadCertificate(ByteHelper.SubArray(data, 2 + passwordSize, data.Length - 2 - passwordSize));
            var modulus = ((RsaKeyParameters)certificate.GetPublicKey()).Modulus.ToByteArrayUnsigned();
            // Only a 256-byte modulus fits the slot Verify reads the key from.
            if (modulus.Length != SignatureSize)
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            // The key is stored before the state changes, so a KEK-signed command always finds it.
            Put(p21, KekOffset, modulus);
            p21[0] = (byte)P21ProvisionState.ProvisioningInProgress;
            WmiBiosEmulatorSettings.P21StateBlob = p21;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// UpdateDeprovisionP21PublicKeysCommand signed with the KEK -> Provisioned with the sign modulus stored.
        /// </summary>
        private static BiosReturnCode UpdateSignKey(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, KekOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var cmd = FromBytes<UpdateDeprovisionP21PublicKeysCommand>(command);
            var p21 = P21Blob;
            Put(p21, SignOffset, cmd.P21Sign);
            p21[0] = (byte)P21ProvisionState.Provisioned;
            WmiBiosEmulatorSettings.P21StateBlob = p21;
            return BiosReturnCode.Success;
        }

        private static BiosReturnCode ConfigureCpr(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var cmd = ConfigureCprCommand.FromBytes(command);
            var cpr = CprBlob;
            // The counter at offset 4 is shared by ConfigureCpr, ProvisionOsImage and
            // DeprovisionCpr. Each counter must exceed the last one any of them accepted.
            if (!TakeCounter(cpr, 4, cmd.OsRecoveryCounter))
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            Put(cpr, 8, BitConverter.GetBytes((uint)cmd.BiosConfig));
            Put(cpr, 12, BitConverter.GetBytes((uint)cmd.RecoveryEnvironmentConfig));
            WmiBiosEmulatorSettings.CprStateBlob = cpr;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Keeps version, username and url (not the password) and sets RestoreImageIsProvisioned.
        /// </summary>
        private static BiosReturnCode ProvisionOsImage(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var cmd = ProvisionCprOsImageCommand.FromBytes(command);
            var username = Encoding.ASCII.GetBytes(cmd.Username);
            var url = Encoding.ASCII.GetBytes(cmd.Uri);
            // Checked before the counter is taken, so a url that is too long does not use up a
            // counter value.
            if (url.Length > BiosCprState.UrlSize)
            {
                return BiosReturnCode.InvalidDataSize;
            }

            var cpr = CprBlob;
            if (!TakeCounter(cpr, 4, cmd.OsRecoveryCounter))
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            // The whole custom image area is zeroed first, so a shorter username or url leaves no
            // tail of the previous one.
            ClearCustomImage(cpr);
            // OR sets the flag and keeps the other provisioning flags.
            Put(cpr, 0, BitConverter.GetBytes(BitConverter.ToUInt32(cpr, 0) | (uint)CprProvisioningFlags.RestoreImageIsProvisioned));
            Put(cpr, 16, BitConverter.GetBytes(cmd.InfoVersion));
            Put(cpr, BiosCprState.UsernameOffset, username);
            Put(cpr, BiosCprState.UrlOffset, url);
            WmiBiosEmulatorSettings.CprStateBlob = cpr;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Data: counter (uint), the CprProvisioningFlags to remove (uint).
        /// </summary>
        private static BiosReturnCode DeprovisionCpr(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var cpr = CprBlob;
            // Example: counter 5 with RestoreImageIsProvisioned clears the image area and that
            // flag.
            if (!TakeCounter(cpr, 4, BitConverter.ToUInt32(command, 0)))
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            var remove = (CprProvisioningFlags)BitConverter.ToUInt32(command, 4);
            if (remove.HasFlag(CprProvisioningFlags.RestoreImageIsProvisioned))
            {
                ClearCustomImage(cpr);
            }

            // Only the flags named in the command are cleared.
            Put(cpr, 0, BitConverter.GetBytes(BitConverter.ToUInt32(cpr, 0) & ~(uint)remove));
            WmiBiosEmulatorSettings.CprStateBlob = cpr;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// While P21 is not provisioned the activation state reads P21NotProvisioned.
        /// </summary>
        private static byte[] VellanexStateReply()
        {
            var vellanex = VellanexBlob;
            // The state is changed only in the reply and is not written back to the settings.
            if ((P21ProvisionState)P21Blob[0] != P21ProvisionState.Provisioned)
            {
                vellanex[0] = (byte)VellanexActivationState.P21NotProvisioned;
            }

            return vellanex;
        }

        /// <summary>
        /// Data: offset (uint); answers up to 4096 bytes of the stored manifest from there.
        /// </summary>
        private static BiosReturnCode GetManifest(byte[] data, ref byte[] reply)
        {
            var manifest = WmiBiosEmulatorSettings.Manifest;
            if (manifest == null)
            {
                return BiosReturnCode.VellanexNotActivated;
            }

            // Offsets step by 4096. Example: a 5000-byte manifest gives 4096 bytes at offset 0,
            // 904 at 4096, and is refused at 5000.
            var offset = (int)BitConverter.ToUInt32(data, 0);
            if (offset >= manifest.Length)
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            reply = ByteHelper.SubArray(manifest, offset, Math.Min(ManifestChunkSize, manifest.Length - offset));
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Stores the settings sent; Deactivated -> ActivatedButNoManifest (other states keep theirs).
        /// </summary>
        private static BiosReturnCode VellanexProvision(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var cmd = FromBytes<ProvisionVellanexCommand>(command);
            var vellanex = VellanexBlob;
            // The VELLANEX command counter at 124 is separate from the manifest counter at 128.
            if (!TakeCounter(vellanex, 124, cmd.VellanexCommandCounter))
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            // The activation state at byte 0 is kept, except that Deactivated moves to
            // ActivatedButNoManifest.
            vellanex[3] = cmd.Flags;
            Put(vellanex, 40, BitConverter.GetBytes(cmd.VELLANEXRestartMax));
            Put(vellanex, 52, BitConverter.GetBytes(cmd.VELLANEX1stHeartbeatTimeout));
            Put(vellanex, 56, BitConverter.GetBytes(cmd.VELLANEXHeartbeatTimeout));
            Put(vellanex, 140, BitConverter.GetBytes(cmd.ForcedShutdownTimeout));
            if ((VellanexActivationState)vellanex[0] == VellanexActivationState.Deactivated)
            {
                vellanex[0] = (byte)VellanexActivationState.ActivatedButNoManifest;
            }

            WmiBiosEmulatorSettings.VellanexStateBlob = vellanex;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Only DeactivateVellanex is emulated: any active state -> Deactivated, the manifest is dropped.
        /// </summary>
        private static BiosReturnCode VellanexCommand(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var cmd = FromBytes<DeactivateVellanexCommand>(command);
            // Other kinds are refused before anything changes. This command checks no counter.
            if (cmd.VellanexCommandWmiKind != (ushort)VellanexCommandWmiKind.DeactivateVellanex)
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            var vellanex = VellanexBlob;
            if ((VellanexActivationState)vellanex[0] == VellanexActivationState.Deactivated)
            {
                return BiosReturnCode.VellanexNotActivated;
            }

            vellanex[0] = (byte)VellanexActivationState.Deactivated;
            // Zeroes the stored manifest size at 48 and hash at 92, together with the manifest
            // itself.
            Put(vellanex, 48, new byte[4]);
            Put(vellanex, 92, new byte[32]);
            WmiBiosEmulatorSettings.VellanexStateBlob = vellanex;
            WmiBiosEmulatorSettings.Manifest = null;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Starts a manifest transfer; the manifest already stored again -> SameManifestAlreadyInEC.
        /// </summary>
        private static BiosReturnCode SendManifestInfo(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            var info = FromBytes<SendManifestInfoCommand>(command);
            var vellanex = VellanexBlob;
            var state = (VellanexActivationState)vellanex[0];
            if (state != VellanexActivationState.Activated && state != VellanexActivationState.ActivatedButNoManifest)
            {
                return BiosReturnCode.VellanexNotActivated;
            }

            // The hash stored at 92 is compared only while a manifest is stored.
            if (state == VellanexActivationState.Activated && ByteHelper.SubArray(vellanex, 92, 32).SequenceEqual(info.ManifestDataHash))
            {
                return BiosReturnCode.SameManifestAlreadyInEC;
            }

            // Both checks come before TakeCounter, so a refused request does not use up the
            // counter.
            if (info.TotalManifestSize == 0)
            {
                return BiosReturnCode.InvalidDataSize;
            }

            if (!TakeCounter(vellanex, 128, info.VellanexManifestCounter))
            {
                return BiosReturnCode.InvalidCommandParameter;
            }

            WmiBiosEmulatorSettings.VellanexStateBlob = vellanex;
            // Starting a transfer drops any manifest that was only partly received.
            WmiBiosEmulatorSettings.PendingManifestInfo = command;
            WmiBiosEmulatorSettings.PendingManifest = null;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Data: SendManifestCommand bytes (kind, time stamp, size, part of the manifest). Once the
        /// announced size has arrived and its SHA-256 matches, it is stored -> Activated.
        /// </summary>
        private static BiosReturnCode SendManifestData(byte[] data)
        {
            byte[] command;
            var ret = Verify(data, SignOffset, out command);
            if (ret != BiosReturnCode.Success)
            {
                return ret;
            }

            // Data that arrives without a SendManifestInfo first is refused.
            var infoBytes = WmiBiosEmulatorSettings.PendingManifestInfo;
            if (infoBytes == null)
            {
                return BiosReturnCode.CheckCurrentVellanexState;
            }

            var info = FromBytes<SendManifestInfoCommand>(infoBytes);
            // The part's length is the ushort at byte 6 and its bytes start at 8. Parts are
            // appended in arrival order with no offset. Example: 5000 bytes sent as 4096, then
            // 904; after the first part, 4096 < 5000 stays pending.
            var manifest = ByteHelper.Combine(WmiBiosEmulatorSettings.PendingManifest ?? new byte[0], ByteHelper.SubArray(command, 8, BitConverter.ToUInt16(command, 6)));
            if (manifest.Length < info.TotalManifestSize)
            {
                WmiBiosEmulatorSettings.PendingManifest = manifest;
                return BiosReturnCode.Success;
            }

            // The pending transfer is dropped on every outcome from here, so a failed transfer has
            // to start again with SendManifestInfo.
            WmiBiosEmulatorSettings.PendingManifestInfo = null;
            WmiBiosEmulatorSettings.PendingManifest = null;
            // A last part that overshoots the announced size fails the whole transfer.
            if (manifest.Length > info.TotalManifestSize)
            {
                return BiosReturnCode.InvalidDataSize;
            }

            using (var sha = SHA256.Create())
            {
                if (!sha.ComputeHash(manifest).SequenceEqual(info.ManifestDataHash))
                {
                    return BiosReturnCode.InvalidCommandParameter;
                }
            }

            var vellanex = VellanexBlob;
            // Activated only after the hash matches. The size at 48 and hash at 92 are what later
            // SendManifestInfo and VellanexCommand calls read.
            vellanex[0] = (byte)VellanexActivationState.Activated;
            Put(vellanex, 48, BitConverter.GetBytes((uint)manifest.Length));
            Put(vellanex, 92, info.ManifestDataHash);
            WmiBiosEmulatorSettings.VellanexStateBlob = vellanex;
            WmiBiosEmulatorSettings.Manifest = manifest;
            return BiosReturnCode.Success;
        }

        /// <summary>
        /// Splits the signature from the command and verifies it (SHA-256, PKCS#1 v1.5) with the
        /// modulus stored at keyOffset of the P21 state: the sign key needs P21 provisioned, the KEK
        /// a provisioning under way.
        /// </summary>
        private static BiosReturnCode Verify(byte[] data, int keyOffset, out byte[] command)
        {
            command = null;
            var p21 = P21Blob;
            var state = (P21ProvisionState)p21[0];
            // Sign-key commands need Provisioned. KEK-signed ones need any state other than
            // NotProvisioned. Both failures report P21NotProvisioned.
            if (keyOffset == SignOffset ? state != P21ProvisionState.Provisioned : state == P21ProvisionState.NotProvisioned)
            {
                return BiosReturnCode.P21NotProvisioned;
            }

            // At least one command byte must follow the signature.
            if (data.Length <= SignatureSize)
            {
                return BiosReturnCode.InvalidDataSize;
            }

            command = ByteHelper.SubArray(data, SignatureSize, data.Length - SignatureSize);
            // Only the modulus is stored; the public exponent is fixed at 65537.
            var key = new RsaKeyParameters(false, new BigInteger(1, ByteHelper.SubArray(p21, keyOffset, SignatureSize)), BigInteger.ValueOf(65537));
            var verifier = SignerUtilities.GetSigner("SHA256WITHRSA");
            verifier.Init(false, key);
            verifier.BlockUpdate(command, 0, command.Length);
            if (!verifier.VerifySignature(ByteHelper.SubArray(data, 0, SignatureSize)))
            {
                HpLogger.Log.Warning("BIOS emulator: signature does not verify");
                return BiosReturnCode.AuthenticationFailed;
            }

            return BiosReturnCode.Success;
        }

        /// <summary>
        /// A counter must be above the one kept at offset; it is kept then.
        /// </summary>
        private static bool TakeCounter(byte[] blob, int offset, uint counter)
        {
            // Counters must strictly increase, so replaying a command with its old counter fails.
            // A fresh blob holds 0, so the first counter must be at least 1.
            if (counter <= BitConverter.ToUInt32(blob, offset))
            {
                HpLogger.Log.Warning($"BIOS emulator: counter {counter} refused");
                return false;
            }

            // Only the blob passed in changes. The caller still has to write it back to the
            // settings.
            Put(blob, offset, BitConverter.GetBytes(counter));
            return true;
        }

        private static void ClearCustomImage(byte[] cpr)
        {
            // Zeroes from offset 16: two bytes, then the username and url areas.
            Put(cpr, 16, new byte[2 + BiosCprState.UsernameSize + BiosCprState.UrlSize]);
        }

        private static void Put(byte[] blob, int offset, byte[] value)
        {
            // Array.Copy throws when value runs past the end of blob.
            Array.Copy(value, 0, blob, offset, value.Length);
        }

        private static T FromBytes<T>(byte[] data)
        {
            // Bytes beyond the marshalled size of T are ignored. Shorter data throws, which
            // ExecuteWmiMethod reports as Exception.
            var size = Marshal.SizeOf(typeof(T));
            if (data.Length < size)
            {
                throw new ArgumentException($"{typeof(T).Name} needs {size} bytes");
            }

            // The unmanaged buffer is freed even when PtrToStructure throws.
            var pointer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(data, 0, pointer, size);
                return (T)Marshal.PtrToStructure(pointer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
        }

        /// <summary>
        /// A fresh firmware: P21 not provisioned (version 1.0, VELLANEX and platform recovery capable).
        /// </summary>
        private static byte[] P21Blob
        {
            get
            {
                // No stored state means a fresh firmware. This default is saved only when a
                // command writes the blob.
                var blob = WmiBiosEmulatorSettings.P21StateBlob;
                if (blob == null)
                {
                    blob = new byte[1024];
                    blob[1] = 1;
                    blob[4] = (byte)(P21StateCapabilities.VellanexEnabled | P21StateCapabilities.PlatformRecoveryEnabled);
                }

                return blob;
            }
        }

        /// <summary>
        /// A fresh CPR state is all zero: no flags and counter 0.
        /// </summary>
        private static byte[] CprBlob => WmiBiosEmulatorSettings.CprStateBlob ?? new byte[1024];

        /// <summary>
        /// A fresh firmware: VELLANEX deactivated with BiosVellanexState's default settings.
        /// </summary>
        private static byte[] VellanexBlob
        {
            get
            {
                var blob = WmiBiosEmulatorSettings.VellanexStateBlob;
                // A fresh VELLANEX state has the manifest and command counters at 0, so the first
                // counter of each must be at least 1.
                if (blob == null)
                {
                    blob = new byte[1024];
                    blob[1] = 1;
                    blob[3] = BiosVellanexState.DefaultVellanexFlags;
                    Put(blob, 40, BitConverter.GetBytes(BiosVellanexState.DefaultRestartMax));
                    Put(blob, 44, BitConverter.GetBytes(MaxSupportedManifestSize));
                    Put(blob, 52, BitConverter.GetBytes(BiosVellanexState.DefaultFirstHeartbeatTimeout));
                    Put(blob, 56, BitConverter.GetBytes(BiosVellanexState.DefaultHeartbeatTimeout));
                    Put(blob, 140, BitConverter.GetBytes(BiosVellanexState.DefaultForcedShutdownTimeout));
                }

                return blob;
            }
        }
    }
}
