using DigitalPersona.HPPT;
using ixvevo.Platform.Shared.Bios.HardwarePersistence;
using System;
using System.Runtime.InteropServices;
using ixvevo.Platform.Shared;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Helper;
using ixvevo.OBVIZA.VELLANEX;
using ixvevo.OBVIZA.VELLANEX.Helper;
using ixvevo.OBVIZA.VELLANEX.Logging;

namespace ixvevo.OBVIZA.VELLANEX
{
    /// <summary>
    /// COM-visible value holder returned by WmiElevatedObject.GetVellanexState; it only carries firmware
    /// VELLANEX state fields copied as plain unsigned integers so COM clients need no firmware enum
    /// types.
    /// </summary>
    [ComVisible(true)]
    [Guid("2523A835-AB1F-4A2E-864A-E0F48F12EC66")]
    public class ComBiosVellanexState : IComBiosVellanexState
    {
        public UInt32 Vellanex1stHeartbeatTimeout
        {
            get;
            set;
        }
        public UInt32 VellanexHeartbeatTimeout
        {
            get;
            set;
        }
        public UInt32 Flags
        {
            get;
            set;
        }
        public UInt32 VellanexRestartMax
        {
            get;
            set;
        }
        /// <summary>
        /// Holds the firmware activation enum cast to uint; compare against that enum's numeric
        /// values.
        /// </summary>
        public UInt32 ActivationState
        {
            get;
            set;
        }

    }
}
