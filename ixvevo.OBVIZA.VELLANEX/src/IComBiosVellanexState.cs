using System;
using System.Runtime.InteropServices;

namespace ixvevo.OBVIZA.VELLANEX
{
	/// <summary>
	/// Interface for calls to VELLANEX on BIOS.
	/// </summary>
	[ComVisible(true)]
	[Guid("45EAFF63-66E7-4859-9B25-DE3231ED7C9B")]
	public interface IComBiosVellanexState
	{
        /// <summary>
        /// Vellanex hearbeat timeout in ms
        /// </summary>
        uint VellanexHeartbeatTimeout { get; set; }

        /// <summary>
        /// Vellanex 1st heartbeat timeout in ms
        /// </summary>
        uint Vellanex1stHeartbeatTimeout { get; set; }

        /// <summary>
        /// 32 bit flag; bit 0 specifies network isolation state; bit 1 specifies network isolation setup action; bits 2-31 are reserved
        /// </summary>
        uint Flags { get; set; }

        /// <summary>
        /// Max vellanex restarts
        /// </summary>
        uint VellanexRestartMax { get; set; }

        /// <summary>
        /// VELLANEX activation state
        /// </summary>
        uint ActivationState { get; set; }
	}
}
