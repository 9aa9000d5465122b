/*
 * Extracts the RSA modulus from a PEM certificate. It cuts out the base64 text between the first
 * header marker and the first footer marker, decodes it and loads it as an X.509 certificate.
 * Missing or misordered markers, a load failure or a non-RSA key all yield null.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ixvevo.OBVIZA.CPR.Logging;

namespace ixvevo.OBVIZA.CPR.Helper.Rsa
{
    sealed class PublicKeyFromCertPem : ixvevo.Platform.Shared.Rsa.IRsaKey
    {
        public const string certHeader = "-----BEGIN CERTIFICATE-----";
        public const string certFooter = "-----END CERTIFICATE-----";
        private readonly string content;

        public PublicKeyFromCertPem(string content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] modulus = null;
            // An ordinal search finds the first marker of each kind, so when the content holds
            // several certificates only the first one is read.
            int certHeaderIndex = content.IndexOf(certHeader, StringComparison.Ordinal);
            int certFooterIndex = content.IndexOf(certFooter, StringComparison.Ordinal);
            if (-1 != certHeaderIndex && -1 != certFooterIndex && certHeaderIndex < certFooterIndex)
            {
                string base64Content = content.Substring(certHeaderIndex + certHeader.Length, certFooterIndex - certHeaderIndex - certHeader.Length).Trim();
                // Decoding runs outside the try, so malformed base64 reaches the caller as a
                // FormatException instead of being logged.
                byte[] certContent = Convert.FromBase64String(base64Content);
                try
                {
                    using (var certificate = new X509Certificate2(certContent))
                    {
                        RSA pk = certificate.GetRSAPublicKey();

                        if (null != pk)
                        {
                            modulus = pk.ExportParameters(false).Modulus;
                        }
                    }
                }
                catch (Exception e)
                {
                    HpLogger.Log.Exception(e, "Unable to interpret the PEM content.");
                }
            }
            return modulus;
        }
    }
}
