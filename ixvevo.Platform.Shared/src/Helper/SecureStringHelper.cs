using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ixvevo.Platform.Shared.Helper
{
    public static class SecureStringHelper
    {
        /// <summary>
        /// True when every character is a digit.
        /// </summary>
        public static bool IsValid(this SecureString secureString)
        {
            // An empty string has no character to fail, so it counts as valid; char.IsDigit also
            // accepts Unicode decimal digits beyond 0-9.
            foreach (var c in secureString.ToActualString())
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        public static string ToActualString(this SecureString secureString)
        {
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return Marshal.PtrToStringUni(pointer, secureString.Length);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even when the conversion throws.
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
