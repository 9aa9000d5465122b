using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;

namespace ixvevo.Platform.Shared.Helper
{
    public static class SecurityHelper
    {
        /// <summary>
        /// True when the assembly that asks carries an Authenticode signature.
        /// </summary>
        public static bool CurrentAssemblyIsSigned
        {
            // Keeps the getter from being inlined, which would make GetCallingAssembly report the
            // caller's caller.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An unsigned or unreadable file throws, which reads as false.
                try
                {
                    return X509Certificate.CreateFromSignedFile(Assembly.GetCallingAssembly().Location) != null;
                }
                catch
                {
                    return false;
                }
            }
        }
    }
}
