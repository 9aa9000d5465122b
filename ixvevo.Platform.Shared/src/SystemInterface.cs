using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using ixvevo.Platform.Shared.Bios;
using ixvevo.Platform.Shared.Bios.Auth;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Bios.PlatformRecovery;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;
using ixvevo.Platform.Shared.Tpm;
using Org.BouncyCastle.X509;

namespace ixvevo.Platform.Shared
{
    /// <summary>
    /// Talks to the BIOS (through an IBiosWmiInterface, every command under BiosCommands.P21) and the
    /// TPM for both plug-ins. State-changing commands travel as the TPM's signature over the command
    /// (made with the P21 key keyAuth unlocks) followed by the command bytes. Without emulation this
    /// build reaches no BIOS and no TPM: states stay NotSupported and calls return an error code.
    /// </summary>
    public static class SystemInterface
    {
        /// <summary>
        /// Manifest bytes per SendManifestData command.
        /// </summary>
        private const int ManifestChunkSize = 3072;

        private static bool m_EmulationEnabled;

        /// <summary>
        /// true puts the emulated firmware, TPM and BIOS password under this class; false removes them.
        /// </summary>
        public static bool EmulationEnabled
        {
            get { return m_EmulationEnabled; }
            // Each assignment replaces all three with new instances or nulls; with false, BIOS
            // commands fail with BiosGenericFailure, signing fails with TpmFailure, and the
            // password reads as not set with 0 tries left.
            set
            {
                m_EmulationEnabled = value;
                BiosWmiInterface = value ? new WmiBiosEmulator() : null;
                Tpm = value ? new TpmEmulator() : null;
                BiosAuth = value ? new BiosAuthEmulator() : null;
            }
        }

        internal static IBiosWmiInterface BiosWmiInterface { get; set; }

        internal static ITpm Tpm { get; set; }

        internal static IBiosAuth BiosAuth { get; set; }

        /// <summary>
        /// What a reboot does to the emulated firmware: the BIOS password attempts are restored.
        /// </summary>
        public static void SimulateReboot()
        {
            HpLogger.Log.TraceIn();
            AttemptCounter.Reset();
            HpLogger.Log.TraceOut();
        }

        public static SystemReturnCode GetP21State(out P21State state)
        {
            // On failure the caller gets a fresh P21State, so check the return code before
            // trusting it.
            state = new P21State();
            byte[] data;
            var ret = Execute((uint)P21CommandType.GetP21State, null, SizeOut.SIZE_1024, out data);
            if (ret == SystemReturnCode.Success)
            {
                state = P21State.FromBiosBlob(data);
            }

            return ret;
        }

        public static ManagementState IsRemotelyManaged(P21State state)
        {
            // Without a TPM the answer does not depend on state.
            return Tpm == null ? ManagementState.RemotelyManagedWithoutLocalKeys : Tpm.IsRemotelyManaged(state);
        }

        /// <summary>
        /// The TPM generates the P21 keys (keyAuth) and the KEK certificate; the firmware gets the
        /// password length (ushort), the BIOS admin password (UTF-8) and the certificate (DER).
        /// A provisioned P21 is refused before the TPM's keys in use are replaced.
        /// </summary>
        public static SystemReturnCode ProvisionKekCertificate(byte[] keyAuth, string biosPassword)
        {
            HpLogger.Log.TraceIn();
            P21State state;
            var ret = GetP21State(out state);
            // Checked before GenerateP21Keys, which would replace the TPM keys in use; a failed
            // state read skips every later step and is returned.
            if (ret == SystemReturnCode.Success && state.ProvisionState == P21ProvisionState.Provisioned)
            {
                ret = SystemReturnCode.BiosP21AlreadyProvisioned;
            }
            else if (ret == SystemReturnCode.Success && Tpm == null)
            {
                ret = SystemReturnCode.TpmFailure;
            }

            X509Certificate certificate = null;
            if (ret == SystemReturnCode.Success)
            {
                ret = FromTpm(Tpm.GenerateP21Keys(keyAuth));
            }

            if (ret == SystemReturnCode.Success)
            {
                ret = FromTpm(Tpm.CreateKekCertificate(keyAuth, out certificate));
            }

            if (ret == SystemReturnCode.Success)
            {
                // A null password is sent as zero bytes. For "abc" the data starts 03 00 61 62 63
                // (length in machine byte order, little-endian on Windows), then the DER
                // certificate.
                var password = Encoding.UTF8.GetBytes(biosPassword ?? string.Empty);
                byte[] data;
                ret = Execute((uint)P21CommandType.ProvisionKekCertificate,
                    ByteHelper.Combine(BitConverter.GetBytes((ushort)password.Length), password, certificate.GetEncoded()), SizeOut.SIZE_0, out data);
            }

            HpLogger.Log.TraceOut($"Return: {ret}");
            return ret;
        }

        /// <summary>
        /// Hands the firmware the sign key's modulus, signed with the KEK.
        /// </summary>
        public static SystemReturnCode UpdateSignKey(byte[] keyAuth)
        {
            byte[] modulus = null;
            var ret = Tpm == null ? SystemReturnCode.TpmFailure : FromTpm(Tpm.GetSignModulus(out modulus));
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            var command = new UpdateDeprovisionP21PublicKeysCommand { TimeStamp = TimeStamp(), P21Sign = modulus };
            // The only command here signed with the KEK; all others use the sign key.
            return ExecuteSigned((uint)P21CommandType.UpdateDeprovisionP21SignPublicKey, keyAuth, GetBytes(command), true);
        }

        public static SystemReturnCode GetBiosCprState(out BiosCprState state)
        {
            state = new BiosCprState();
            byte[] data;
            var ret = Execute((uint)CprCommandType.GetCprState, null, SizeOut.SIZE_1024, out data);
            if (ret == SystemReturnCode.Success)
            {
                state = BiosCprState.FromBiosBlob(data);
            }

            return ret;
        }

        public static SystemReturnCode GetCprActivated(out bool isActivated)
        {
            BiosCprState state;
            var ret = GetBiosCprState(out state);
            // On failure this reads a fresh BiosCprState, so isActivated means something only when
            // ret is Success.
            isActivated = state.BiosConfigFlags.HasFlag(BiosConfigurationFlags.EnableCpr);
            return ret;
        }

        public static SystemReturnCode ConfigureCpr(byte[] keyAuth, BiosConfigurationFlags biosConfig, RecoveryEnvironmentConfigurationFlags recoveryEnvironmentConfig)
        {
            BiosCprState state;
            var ret = GetBiosCprState(out state);
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            // The counter is the one just read plus one, so the state must be re-read for every
            // command; two commands built from one read carry the same counter.
            var command = new ConfigureCprCommand
            {
                OsRecoveryCounter = state.OsRecoveryCounter + 1,
                BiosConfig = biosConfig,
                RecoveryEnvironmentConfig = recoveryEnvironmentConfig
            };
            return ExecuteSigned((uint)CprCommandType.ConfigureCpr, keyAuth, command.GetBytes());
        }

        public static SystemReturnCode ProvisionCprOsImage(byte[] keyAuth, ushort infoVersion, byte[] keyModulus, string username, string password, string uri)
        {
            BiosCprState state;
            var ret = GetBiosCprState(out state);
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            var command = new ProvisionCprOsImageCommand
            {
                OsRecoveryCounter = state.OsRecoveryCounter + 1,
                InfoVersion = infoVersion,
                Modulus = keyModulus,
                Username = username,
                Password = password,
                Uri = uri
            };
            return ExecuteSigned((uint)CprCommandType.ProvisionOsImage, keyAuth, command.GetBytes());
        }

        /// <summary>
        /// Command: counter (uint), the CprProvisioningFlags to remove (uint).
        /// </summary>
        public static SystemReturnCode DeprovisionCpr(byte[] keyAuth, CprProvisioningFlags deprovisionConfig)
        {
            BiosCprState state;
            var ret = GetBiosCprState(out state);
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            // For a stored counter of 5 this is 06 00 00 00 followed by the four flag bytes: 8
            // bytes, signed as a whole.
            var command = ByteHelper.Combine(BitConverter.GetBytes(state.OsRecoveryCounter + 1), BitConverter.GetBytes((uint)deprovisionConfig));
            return ExecuteSigned((uint)CprCommandType.DeprovisionCpr, keyAuth, command);
        }

        public static SystemReturnCode GetCprCustomOsSettings(out string url, out string username, out ushort version)
        {
            BiosCprState state;
            var ret = GetBiosCprState(out state);
            // As in GetCprActivated, the outputs mean something only when ret is Success.
            url = state.CustomImageUrl;
            username = state.CustomImageUsername;
            version = state.CustomImageVersion;
            return ret;
        }

        public static bool IsBiosPasswordSet()
        {
            return BiosAuth != null && BiosAuth.IsPasswordSet();
        }

        /// <summary>
        /// A failed check counts the attempts down; with none left even the right password fails.
        /// </summary>
        public static SystemReturnCode VerifyBiosPassword(string password)
        {
            if (BiosAuth == null)
            {
                return SystemReturnCode.BiosGenericFailure;
            }

            // Success leaves the attempt count as it is; in this class only SimulateReboot
            // restores it.
            if (BiosAuth.VerifyPassword(password))
            {
                return SystemReturnCode.Success;
            }

            AttemptCounter.Decrement();
            return SystemReturnCode.BiosAuthenticationFailed;
        }

        /// <summary>
        /// 0 whenever there is no BiosAuth.
        /// </summary>
        public static uint BiosPasswordTriesLeft => BiosAuth == null ? 0 : AttemptCounter.TriesLeft;

        public static SystemReturnCode GetBiosVellanexState(out BiosVellanexState state)
        {
            state = new BiosVellanexState();
            byte[] data;
            var ret = Execute((uint)VellanexCommandType.GetState, null, SizeOut.SIZE_1024, out data);
            if (ret == SystemReturnCode.Success)
            {
                state = BiosVellanexState.FromBiosBlob(data);
            }

            return ret;
        }

        /// <summary>
        /// true when the firmware's VELLANEX settings differ from BiosVellanexState's defaults.
        /// </summary>
        public static bool VellanexProvisionDefaultsChanged
        {
            get
            {
                BiosVellanexState state;
                // A state that cannot be read counts as unchanged. Flags is compared as a byte.
                return GetBiosVellanexState(out state) == SystemReturnCode.Success
                    && ((byte)state.Flags != BiosVellanexState.DefaultVellanexFlags
                        || state.Vellanex1stHeartbeatTimeout != BiosVellanexState.DefaultFirstHeartbeatTimeout
                        || state.VellanexHeartbeatTimeout != BiosVellanexState.DefaultHeartbeatTimeout
                        || state.VellanexRestartMax != BiosVellanexState.DefaultRestartMax
                        || state.ForcedShutdownTimeout != BiosVellanexState.DefaultForcedShutdownTimeout);
            }
        }

        public static SystemReturnCode VellanexProvision(byte[] keyAuth)
        {
            BiosVellanexState state;
            var ret = GetBiosVellanexState(out state);
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            // Sends exactly the defaults VellanexProvisionDefaultsChanged compares against.
            var command = new ProvisionVellanexCommand
            {
                VellanexCommandCounter = state.VellanexCommandCounter + 1,
                VELLANEX1stHeartbeatTimeout = BiosVellanexState.DefaultFirstHeartbeatTimeout,
                VELLANEXHeartbeatTimeout = BiosVellanexState.DefaultHeartbeatTimeout,
                VELLANEXRestartMax = BiosVellanexState.DefaultRestartMax,
                Flags = BiosVellanexState.DefaultVellanexFlags,
                ForcedShutdownTimeout = BiosVellanexState.DefaultForcedShutdownTimeout
            };
            return ExecuteSigned((uint)VellanexCommandType.VellanexProvision, keyAuth, GetBytes(command));
        }

        public static SystemReturnCode DeactivateVellanex(byte[] keyAuth)
        {
            // Carries a timestamp rather than a counter and needs no state read first.
            var command = new DeactivateVellanexCommand
            {
                VellanexCommandWmiKind = (ushort)VellanexCommandWmiKind.DeactivateVellanex,
                TimeStamp = TimeStamp()
            };
            return ExecuteSigned((uint)VellanexCommandType.VellanexCommand, keyAuth, GetBytes(command));
        }

        /// <summary>
        /// SendManifestInfoCommand (counter, size, SHA-256), then the manifest in SendManifestCommands
        /// of up to 3072 bytes each.
        /// </summary>
        public static SystemReturnCode VellanexSendManifest(byte[] keyAuth, byte[] manifest)
        {
            BiosVellanexState state;
            var ret = GetBiosVellanexState(out state);
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            var info = new SendManifestInfoCommand
            {
                VellanexManifestCounter = state.VellanexManifestCounter + 1,
                TotalManifestSize = (ushort)manifest.Length
            };
            using (var sha = SHA256.Create())
            {
                // The hash covers the whole manifest, not each chunk.
                info.ManifestDataHash = sha.ComputeHash(manifest);
            }

            ret = ExecuteSigned((uint)VellanexCommandType.SendManifestInfo, keyAuth, GetBytes(info));
            // A failed info command sends no data; a failed chunk stops the loop, and the chunks
            // before it have already gone out. A 7000-byte manifest goes as 3072, 3072 and 856
            // bytes; an empty one sends only the info command.
            for (var offset = 0; ret == SystemReturnCode.Success && offset < manifest.Length; offset += ManifestChunkSize)
            {
                var command = new SendManifestCommand
                {
                    TimeStamp = TimeStamp(),
                    Manifest = ByteHelper.SubArray(manifest, offset, Math.Min(ManifestChunkSize, manifest.Length - offset))
                };
                ret = ExecuteSigned((uint)VellanexCommandType.SendManifestData, keyAuth, command.GetBytes());
            }

            return ret;
        }

        /// <summary>
        /// Reads the stored manifest (ManifestSize bytes) in 4096-byte parts, each asked by offset (uint).
        /// </summary>
        public static SystemReturnCode GetVellanexManifest(out byte[] manifest)
        {
            // manifest stays null unless every part up to ManifestSize arrives; a failed part ends
            // the loop with that code.
            manifest = null;
            BiosVellanexState state;
            var ret = GetBiosVellanexState(out state);
            var result = new byte[state.ManifestSize];
            var offset = 0;
            while (ret == SystemReturnCode.Success)
            {
                byte[] data;
                ret = Execute((uint)VellanexCommandType.GetManifest, BitConverter.GetBytes((uint)offset), SizeOut.SIZE_4096, out data);
                if (ret == SystemReturnCode.Success)
                {
                    // A part may be longer than what is left; for a ManifestSize of 9000 the
                    // offsets are 0, 4096 and 8192, and the last copy takes 808 bytes.
                    Array.Copy(data, 0, result, offset, Math.Min(data.Length, result.Length - offset));
                    offset += data.Length;
                    if (offset >= result.Length)
                    {
                        manifest = result;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Sends one command under BiosCommands.P21; a BIOS return code maps to 0x20000 + code.
        /// </summary>
        private static SystemReturnCode Execute(uint cmdType, byte[] dataIn, SizeOut sizeOut, out byte[] dataOut)
        {
            dataOut = null;
            if (BiosWmiInterface == null || !BiosWmiInterface.SupportedSystem)
            {
                HpLogger.Log.Error("No BIOS interface is reachable");
                return SystemReturnCode.BiosGenericFailure;
            }

            // A command without input is sent with length 0.
            dataIn = dataIn ?? new byte[0];
            BiosReturnCode returnCode;
            var hResult = BiosWmiInterface.ExecuteWmiMethod(BiosCommands.P21, cmdType, (uint)dataIn.Length, sizeOut, out returnCode, dataIn, out dataOut);
            HpLogger.Log.Verbose($"BIOS command type 0x{cmdType:X2}: HResult {hResult}, {returnCode}");
            // A nonzero HResult wins over any BIOS code, and a successful reply shorter than
            // (int)sizeOut bytes also counts as a generic failure; SIZE_0 skips the length check.
            if (hResult != 0 || (returnCode == BiosReturnCode.Success && sizeOut != SizeOut.SIZE_0 && (dataOut == null || dataOut.Length < (int)sizeOut)))
            {
                return SystemReturnCode.BiosGenericFailure;
            }

            return returnCode == BiosReturnCode.Success
                ? SystemReturnCode.Success
                : (SystemReturnCode)((uint)SystemReturnCode.BiosReturnCodeOffset + (uint)returnCode);
        }

        /// <summary>
        /// Signs the command in the TPM (sign key, or the KEK) and sends signature + command.
        /// </summary>
        private static SystemReturnCode ExecuteSigned(uint cmdType, byte[] keyAuth, byte[] command, bool withKek = false)
        {
            // Checked here too because callers such as ConfigureCpr reach this without touching
            // the TPM first.
            if (Tpm == null)
            {
                return SystemReturnCode.TpmFailure;
            }

            byte[] signature;
            var ret = FromTpm(withKek ? Tpm.SignWithP21KekKey(keyAuth, command, out signature) : Tpm.SignWithP21SignKey(keyAuth, command, out signature));
            if (ret != SystemReturnCode.Success)
            {
                return ret;
            }

            byte[] dataOut;
            // The signature comes first and covers only the command bytes, not cmdType; signed
            // commands expect no output.
            return Execute(cmdType, ByteHelper.Combine(signature, command), SizeOut.SIZE_0, out dataOut);
        }

        private static SystemReturnCode FromTpm(TpmReturnCode code)
        {
            // TPM code n becomes TpmReturnCodeOffset + n.
            return code == TpmReturnCode.Success
                ? SystemReturnCode.Success
                : (SystemReturnCode)((uint)SystemReturnCode.TpmReturnCodeOffset + (uint)code);
        }

        private static int TimeStamp()
        {
            // UTC seconds since 1970, truncated to int.
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static byte[] GetBytes<T>(T command)
        {
            // Size and layout come from T's marshaling attributes, so every command of one type
            // has the same length.
            var size = Marshal.SizeOf(typeof(T));
            var bytes = new byte[size];
            var pointer = Marshal.AllocHGlobal(size);
            try
            {
                // false: the buffer was just allocated and holds no earlier structure to free.
                Marshal.StructureToPtr(command, pointer, false);
                Marshal.Copy(pointer, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }

            return bytes;
        }
    }
}
