/*
 * Exposes VELLANEX and P21 firmware operations to COM clients through one elevated object. Each
 * method forwards to SystemInterface, logs the outcome and returns the SystemReturnCode cast to
 * uint, so callers compare numbers instead of the enum. Manifest bytes pass through
 * ManifestHelper: they are compressed on the way to the firmware and decompressed on the way back.
 * When emulation is set in the application settings, the constructor switches SystemInterface into
 * emulation and Reboot simulates the restart.
 */
using DigitalPersona.HPPT;
using ixvevo.Platform.Shared;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Helper;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace ixvevo.OBVIZA.VELLANEX
{
    [ComVisible(true)]
    [Guid("44d78e3d-fd1e-4f30-a833-72bca6e94c7d")]
    public class WmiElevatedObject : ElevationMonikerBase, IWmiElevatedObject
    {
        /// <summary>
        /// Emulation is only switched on here; this constructor never turns it off.
        /// </summary>
        public WmiElevatedObject()
        {
            if (AppSettings.Emulation)
            {
                SystemInterface.EmulationEnabled = true;
            }
        }

        public uint IsRemotelyManaged()
        {
            // The state filled by the P21 read goes to IsRemotelyManaged, and that answer is
            // returned cast to uint.
            P21State p21State;
            SystemInterface.GetP21State(out p21State);
            return (uint)SystemInterface.IsRemotelyManaged(p21State);
        }

        public uint DeactivateVellanex(byte[] keyAuth)
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Information("Deactivate VELLANEX");

            // keyAuth is passed through unchanged; a non-success code is logged as an error but is
            // still returned to the caller rather than thrown.
            SystemReturnCode result = SystemInterface.DeactivateVellanex(keyAuth);
            HpLogger.Log.Verbose($"VellanexCommand() Result:{result}");

            if (result != SystemReturnCode.Success)
            {
                HpLogger.Log.Error($"Deactivate VELLANEX error: {result}");
            }

            HpLogger.Log.TraceOut();
            return (UInt32)result;
        }

        public uint GetP21State(out uint provisionState)
        {
            P21State p21State;
            SystemReturnCode result = SystemInterface.GetP21State(out p21State);

            // provisionState is set from whatever the read filled in, whatever the result, so
            // callers should check the returned code before using it.
            provisionState = (UInt32)p21State.ProvisionState;
            HpLogger.Log.Information("Get P21 State: " + p21State.ProvisionState);
            return (UInt32)result;
        }

        /// <summary>
        /// The COM object is always created, even when the read fails; then its fields are copied
        /// from an unchecked vellanexState.
        /// </summary>
        public uint GetVellanexState(out IComBiosVellanexState comBiosVellanexState)
        {
            comBiosVellanexState = new ComBiosVellanexState();
            BiosVellanexState vellanexState;
            SystemReturnCode result = SystemInterface.GetBiosVellanexState(out vellanexState);
            comBiosVellanexState.Vellanex1stHeartbeatTimeout = vellanexState.Vellanex1stHeartbeatTimeout;
            comBiosVellanexState.VellanexHeartbeatTimeout = vellanexState.VellanexHeartbeatTimeout;
            comBiosVellanexState.Flags = (uint)vellanexState.Flags;
            comBiosVellanexState.VellanexRestartMax = vellanexState.VellanexRestartMax;
            // Flags and ActivationState need casts because their firmware types differ from the
            // uint COM fields; the other fields copy as they are.
            comBiosVellanexState.ActivationState = (uint)vellanexState.ActivationState;

            HpLogger.Log.Information("Get VELLANEX State: " + vellanexState.ActivationState);
            return (UInt32)result;
        }

        /// <summary>
        /// Both properties read SystemInterface on each access and cache nothing.
        /// </summary>
        public bool VellanexProvisionDefaultsChanged
        {
            get { return SystemInterface.VellanexProvisionDefaultsChanged; }
        }

        public UInt32 BiosPasswordTriesLeft { get { return SystemInterface.BiosPasswordTriesLeft; } }

        public uint ProvisionVellanex(byte[] keyAuth)
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Information("Provision VELLANEX");

            SystemReturnCode result = SystemInterface.VellanexProvision(keyAuth);
            HpLogger.Log.Verbose($"VellanexProvision() Result: {result}");

            if (result != SystemReturnCode.Success)
            {
                HpLogger.Log.Error($"Provision VELLANEX error: {result}");
            }

            HpLogger.Log.TraceOut();
            return (UInt32)result;
        }

        public uint ProvisionP21(byte[] keyAuth, string biosPassword)
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Information("Provision P21");

            // Only the KEK step uses the BIOS password; the sign key update gets keyAuth alone.
            SystemReturnCode result = SystemInterface.ProvisionKekCertificate(keyAuth, biosPassword);
            HpLogger.Log.Verbose($"ProvisionKekCertificate() Result: {result}");

            // UpdateSignKey runs only after the KEK certificate succeeds, and the returned code
            // comes from whichever step ran last; for example, a KEK failure returns that code and
            // skips UpdateSignKey.
            if (result == SystemReturnCode.Success)
            {
                result = SystemInterface.UpdateSignKey(keyAuth);
                HpLogger.Log.Verbose($"UpdateSignKey() Result: {result}");
            }

            if (result != SystemReturnCode.Success)
            {
                HpLogger.Log.Error($"Provision P21 error: {result}");
            }

            HpLogger.Log.TraceOut();
            return (UInt32)result;
        }

        public uint SendManifestToBios(byte[] keyAuth, byte[] manifestBytes)
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Information("Send manifest to BIOS");

            // The manifest is compressed before it reaches the firmware, and GetManifestFromBios
            // reverses this with DecompressManifest.
            var reducedManifestBytes = ManifestHelper.CompressManifest(manifestBytes, true);

            SystemReturnCode result = SystemInterface.VellanexSendManifest(keyAuth, reducedManifestBytes);
            HpLogger.Log.Verbose($"VellanexSendManifest() Result: {result}");

            if (result != SystemReturnCode.Success)
            {
                HpLogger.Log.Error($"Send manifest to BIOS error: {result}");
            }

            HpLogger.Log.TraceOut();
            return (UInt32)result;
        }

        public uint GetManifestFromBios(out byte[] manifest)
        {
            HpLogger.Log.TraceIn();
            HpLogger.Log.Information("Get manifest from BIOS");

            // manifest stays null on any failure, so a null together with a non-success code marks
            // a failed read.
            manifest = null;

            byte[] manifestBytes;
            SystemReturnCode result = SystemInterface.GetVellanexManifest(out manifestBytes);
            HpLogger.Log.Verbose($"GetVellanexManifest() Result: {result}");

            if (result == SystemReturnCode.Success)
            {
                manifest = ManifestHelper.DecompressManifest(manifestBytes);
            }
            else
            {
                HpLogger.Log.Error($"Get manifest from BIOS error: {result}");
            }

            HpLogger.Log.TraceOut();
            return (UInt32)result;
        }

        public void Reboot()
        {
            HpLogger.Log.TraceIn();

            // Either flag selects the simulated reboot, so emulation set in the settings still
            // applies even if SystemInterface has not been switched.
            if (SystemInterface.EmulationEnabled || AppSettings.Emulation)
            {
                SystemInterface.SimulateReboot();
            }
            else
            {
                // Disposing the Process object only releases its handle; the started shutdown.exe
                // keeps running.
                using (var process = new Process())
                {
                    // shutdown.exe with /r /t 5 restarts Windows after five seconds, and this
                    // method returns right after starting it without waiting.
                    process.StartInfo = new ProcessStartInfo("shutdown.exe", "/r /t 5")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    process.Start();
                }
            }

            HpLogger.Log.TraceOut();
        }

        //
        // BIOS password related methods
        //
        public bool IsBiosPasswordSet()
        {
            HpLogger.Log.TraceIn();

            // Returns the firmware answer directly as a bool, unlike most methods here, which
            // return numeric codes.
            bool isPasswordSet = SystemInterface.IsBiosPasswordSet();

            HpLogger.Log.Verbose($"IsBiosPasswordSet() Result: {isPasswordSet}");
            HpLogger.Log.TraceOut();
            return isPasswordSet;
        }

        public uint ValidateBiosPassword(string password)
        {
            HpLogger.Log.TraceIn();

            // The password goes to the firmware check as is, and the result is returned as a
            // numeric code like the other calls.
            SystemReturnCode result = SystemInterface.VerifyBiosPassword(password);

            HpLogger.Log.Verbose($"ValidateBiosPassword() Result: {result}");
            HpLogger.Log.TraceOut();
            return (UInt32)result;
        }
    }
}
