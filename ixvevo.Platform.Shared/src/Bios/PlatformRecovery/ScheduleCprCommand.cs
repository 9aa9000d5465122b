/*
 * Carries an 8-byte command that schedules platform recovery: a uint OS recovery counter at offset
 * 0 in host byte order, then single bytes for the scheduled days at 4, the hour at 5, the minute
 * at 6 and the window size at 7. GetBytes writes the same order FromBytes reads, so the two
 * round-trip. FromBytes needs at least 8 bytes and ignores any extra.
 */
using System;
using ixvevo.Platform.Shared.Helper;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    public class ScheduleCprCommand
    {
        public uint OsRecoveryCounter;
        public CprScheduledDays ScheduledDays;
        public byte ScheduledHour;
        public byte ScheduledMinute;
        public byte ScheduledWindowSize;
        
        public static ScheduleCprCommand FromBytes(byte[] commandBytes)
        {
            return new ScheduleCprCommand
            {
                OsRecoveryCounter = BitConverter.ToUInt32(commandBytes, 0),
                ScheduledDays = (CprScheduledDays)commandBytes[4],
                ScheduledHour = commandBytes[5],
                ScheduledMinute = commandBytes[6],
                ScheduledWindowSize = commandBytes[7]
            };
        }

        public byte[] GetBytes()
        {
            var recoveryCounterBytes = BitConverter.GetBytes(OsRecoveryCounter);
            // The days value is cast to a single byte to match the one byte FromBytes reads at
            // offset 4.
            var daysByte = new[] { (byte)ScheduledDays };
            var hoursByte = new[] { ScheduledHour };
            var minutesByte = new[] { ScheduledMinute };
            var windowSizeByte = new[] { ScheduledWindowSize };
            
            // The result is always 4 + 1 + 1 + 1 + 1 = 8 bytes.
            return ByteHelper.Combine(recoveryCounterBytes, daysByte, hoursByte, minutesByte, windowSizeByte); 
        }

    }
}
