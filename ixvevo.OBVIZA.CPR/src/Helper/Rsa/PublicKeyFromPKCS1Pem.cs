/*
 * Extracts the RSA modulus from a PEM block with the RSA public key markers. It decodes the base64
 * between the markers and takes a fixed slice of the result, without parsing the key structure.
 */
using System;
using System.Security.Cryptography;
using ixvevo.OBVIZA.CPR.Logging;

namespace ixvevo.OBVIZA.CPR.Helper.Rsa
{
    /// <summary>
    /// Returns null when either marker is missing or the key cannot be read, as the other readers do.
    /// </summary>
    sealed class PublicKeyFromPKCS1Pem : ixvevo.Platform.Shared.Rsa.IRsaKey
    {
        public const string keyHeader = "-----BEGIN RSA PUBLIC KEY-----";
        public const string keyFooter = "-----END RSA PUBLIC KEY-----";
        private readonly string content;

        public PublicKeyFromPKCS1Pem(string content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] mod = null;
            int keyHeaderIndex = content.IndexOf(keyHeader, StringComparison.Ordinal);
            int keyFooterIndex = content.IndexOf(keyFooter, StringComparison.Ordinal);
            try
            {
                if (-1 != keyHeaderIndex && -1 != keyFooterIndex && keyHeaderIndex < keyFooterIndex)
                {
                    string key = content.Substring(keyHeaderIndex + keyHeader.Length, keyFooterIndex - keyHeaderIndex - keyHeader.Length).Trim();
                    // The slice is always 256 bytes starting at decoded offset 9, so the key must
                    // decode to at least 265 bytes. Shorter data makes BlockCopy throw, which is
                    // logged and gives null, and any longer tail is ignored.
                    mod = new byte[256];
                    System.Buffer.BlockCopy(Convert.FromBase64String(key), 9, mod, 0, mod.Length);
                }
            }
            catch (Exception e)
            {
                HpLogger.Log.Exception(e, "Unable to interpret the PEM content.");
                mod = null;
            }
            return mod;
        }
    }
}
