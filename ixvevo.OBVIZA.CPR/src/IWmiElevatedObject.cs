/*
 * Declares the COM-visible interface for the elevated operations. It covers provisioning and
 * activation state, custom OS image settings, BIOS password checks, reboot, and the image download
 * schedule. Most methods return a uint status code and pass their results through out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace ixvevo.OBVIZA.CPR
{
    [ComVisible(true)]
    [Guid("151afcbe-c0d4-45bb-a8ba-33fba8ce0554")]
    public interface IWmiElevatedObject
    {
        uint IsRemotelyManaged();
        uint GetP21State(out uint provisionState);
        uint ProvisionP21(byte[] keyAuth, string password);
        uint GetCprActivated(out bool isActivated);
        bool IsCustomOsImage();
        bool GetOsRecoveryIncludeDrivers();
        bool GetSecureEraseEnabled();
        uint ActivateCpr(byte[] keyAuth);
        uint ActivateCpr(byte[] keyAuth, bool includeDrivers, bool enableSecureErase);
        uint DeactivateCpr(byte[] keyAuth);
        uint DeactivateCpr(byte[] keyAuth, bool includeDrivers, bool enableSecureErase);
        uint ProvisionCustomOsImage(byte[] keyAuth, UInt16 infoVersion, byte[] keyModulus, string username, string password, string uri);
        uint DeprovisionCustomOsImage(byte[] keyAuth, Byte deprovisionConfig);
        uint GetCprCustomOsSettings(out string osRecoveryImageUrl, out string osRecoveryImageUsername, out string osRecoveryImagePassword, out ushort osRecoveryImageProvisioningVersion);
        void Reboot();
        bool IsBiosPasswordSet();
        uint ValidateBiosPassword(string password);
        uint BiosPasswordTriesLeft { get; }
        bool IsImageDownloadSupported();
        /// <summary>
        /// The schedule time is given in hours as a double, while the scheduler component works
        /// with a TimeSpan.
        /// </summary>
        bool IsImageDownloadScheduled(out double timeInHours, out DayOfWeek[] days);
        void CreateImageDownloadSchedule(double timeInHours, DayOfWeek[] days);
        void DeleteImageDownloadSchedule();
    }
}
