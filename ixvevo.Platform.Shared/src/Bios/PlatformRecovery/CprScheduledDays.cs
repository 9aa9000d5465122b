/*
 * Each weekday takes one bit from 0x01 for Sunday, so days combine, e.g. Monday | Friday is 0x22;
 * EveryWeek uses the top bit.
 */
using System;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    [Flags]
    public enum CprScheduledDays : byte
    {
        Sunday      = 0x01,
        Monday      = 0x02,
        Tuesday     = 0x04,
        Wednesday   = 0x08,
        Thursday    = 0x10,
        Friday      = 0x20,
        Saturday    = 0x40,
        EveryWeek   = 0x80
    }
}
