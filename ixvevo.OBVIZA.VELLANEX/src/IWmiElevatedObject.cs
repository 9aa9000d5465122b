using System;
using System.Runtime.InteropServices;

namespace ixvevo.OBVIZA.VELLANEX
{
	/// <summary>
	/// Interface for calls to VELLANEX on BIOS.
	/// </summary>
	[ComVisible(true)]
	[Guid("5f501c24-858a-4a03-a6ac-04057eace4f5")]
	public interface IWmiElevatedObject
	{
		/// <summary>
		/// Determine whether platform is remotely managed or not. Not MDPP specific.
		/// </summary>
		uint IsRemotelyManaged();

		/// <summary>
		/// Get current state of the bios based on P21 platform info.
		/// </summary>
		uint GetP21State(out uint provisionState);

		/// <summary>
		/// Gets the current state of Vellanex and set various predefined properties.
		/// </summary>
		uint GetVellanexState( out IComBiosVellanexState state );

		/// <summary>
		/// Saves and hides VELLANEX activation state. It doesn't perform VELLANEX activation.
		/// </summary>
		uint ProvisionP21(byte[] keyAuth, string biosPassword);

		/// <summary>
		/// Checks whether vellanex custom settings were set provisioned at last SetVellanexState.
		/// </summary>
		/// <returns>True if Vellanex custom settings are in NVRam, false otherwise.</returns>
		bool VellanexProvisionDefaultsChanged { get; }

		/// <summary>
		/// Returns the number of remaining bios password guesses.
		/// </summary>
		uint BiosPasswordTriesLeft { get; }

		/// <summary>
		/// This method tells the BIOS that the VELLANEX agent has finished its set-up and is ready to operate. Also, the state will not be sent to the server.
		/// </summary>
		uint ProvisionVellanex(byte[] keyAuth);

		/// <summary>
		/// Call this method store the manifest in the BIOS for Network Isolation policy enforcement.
		/// </summary>
		uint SendManifestToBios(byte[] keyAuth, byte[] manifestBytes);

		/// <summary>
		/// This method request the last known manifest in the BIOS for Network Isolation policy enforcement
		/// </summary>
		uint GetManifestFromBios(out byte[] manifest);

		/// <summary>
		/// This method deactivates the VELLANEX and also causes the P21 system state to move to the “P21 Provisioned” state. This means that the VELLANEX will not launch any Network Isolation components at S4 wake up. It does not alter the state of the P21, so the vendor still has the ability to change the VELLANEX settings.
		/// </summary>
		uint DeactivateVellanex(byte[] keyAuth);

		/// <summary>
		/// Attempt to cause a reboot of the computer. If successful, the user will not appear to return from this method to managed code - the program will be forcibly ended. If not successful, the method will return. This happens when the GdiEnableESSControls was not called by the client.
		/// </summary>
		void Reboot();

        /// <summary>
        /// Checks whether BIOS password is set
        /// </summary>
        bool IsBiosPasswordSet();

        /// <summary>
        /// Validates provided password for modifying vellanex state and accepting manifests.
        /// </summary>
        uint ValidateBiosPassword(string password);
	}
}
