/*
 * Carries a 12-byte platform recovery configuration command: the OS recovery counter at offset 0,
 * the BIOS flags at 4 and the recovery environment flags at 8, each a uint in host byte order.
 * GetBytes writes the fields in the same order FromBytes reads them, so the two round-trip.
 * FromBytes needs at least 12 bytes and ignores any extra.
 */
using System;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    public class ConfigureCprCommand
    {
        public uint OsRecoveryCounter;
        public BiosConfigurationFlags BiosConfig;
        public RecoveryEnvironmentConfigurationFlags RecoveryEnvironmentConfig;
        
        public static ConfigureCprCommand FromBytes(byte[] commandBytes)
        {
            return new ConfigureCprCommand
            {
                OsRecoveryCounter = BitConverter.ToUInt32(commandBytes, 0),
                BiosConfig = (BiosConfigurationFlags)BitConverter.ToUInt32(commandBytes, 4),
                RecoveryEnvironmentConfig = (RecoveryEnvironmentConfigurationFlags)BitConverter.ToUInt32(commandBytes, 8)
            };
        }

        public byte[] GetBytes()
        {
            var recoveryCounterBytes = BitConverter.GetBytes(OsRecoveryCounter);
            // The flag enums are cast to uint so that each field takes exactly four bytes and
            // keeps the 12-byte layout.
            var biosConfigBytes = BitConverter.GetBytes((uint)BiosConfig);
            var recEnvConfigBytes = BitConverter.GetBytes((uint)RecoveryEnvironmentConfig);
            
            return ByteHelper.Combine(recoveryCounterBytes, biosConfigBytes, recEnvConfigBytes); 
        }

    }
}
