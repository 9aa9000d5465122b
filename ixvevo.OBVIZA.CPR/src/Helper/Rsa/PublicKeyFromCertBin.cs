/*
 * Reads the RSA modulus from a certificate given as raw bytes. It returns null when the
 * certificate cannot be loaded or holds no RSA key, and it logs a load failure instead of throwing
 * it.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ixvevo.OBVIZA.CPR.Logging;

namespace ixvevo.OBVIZA.CPR.Helper.Rsa
{
    sealed class PublicKeyFromCertBin : ixvevo.Platform.Shared.Rsa.IRsaKey
    {
        private readonly byte[] content;

        public PublicKeyFromCertBin(byte[] content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] modulus = null;
            try
            {
                using (var certificate = new X509Certificate2(content))
                {
                    RSA pk = certificate.GetRSAPublicKey();

                    // GetRSAPublicKey gives null for a certificate whose key is not RSA, so
                    // modulus stays null in that case.
                    if (null != pk)
                    {
                        modulus = pk.ExportParameters(false).Modulus;
                    }
                }
            }
            catch (Exception e)
            {
                HpLogger.Log.Exception(e, "Unable to interpret the PEM content");
            }
            return modulus;
        }
    }
}
