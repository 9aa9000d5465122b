/*
 * Extracts the RSA modulus from a PEM public key block by checking its decoded bytes against one
 * fixed byte layout. It builds an RSA provider from the modulus and exponent found at fixed
 * offsets, then exports the modulus back out. ParsePublicKey throws on anything that does not
 * match the layout, including bad base64, and modulus catches and logs that and returns null.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.Security.Cryptography;
using ixvevo.OBVIZA.CPR.Logging;

namespace ixvevo.OBVIZA.CPR.Helper.Rsa
{
    sealed class PublicKeyFromX509Pem : ixvevo.Platform.Shared.Rsa.IRsaKey
    {
        public const string keyHeader = "-----BEGIN PUBLIC KEY-----";
        public const string keyFooter = "-----END PUBLIC KEY-----";
        private readonly string content;

        /// <summary>
        /// These 33 bytes must open the decoded key exactly, and the 256-byte modulus starts right
        /// after them.
        /// </summary>
        private static readonly byte[] modulusPrefix = new byte[]{0x30, 0x82, 0x01, 0x22,
            0x30, 0x0d, 0x06, 0x09, 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01,
            0x05, 0x00, 0x03, 0x82, 0x01, 0x0f, 0x00, 0x30, 0x82, 0x01, 0x0a, 0x02, 0x82,
            0x01, 0x01, 0x00 };

        /// <summary>
        /// These two bytes must sit right after the modulus, just before the 3-byte exponent.
        /// </summary>
        private static readonly byte[] exponentMarker = new byte[] {0x02, 0x03};

        public PublicKeyFromX509Pem(string content)
        {
            this.content = content;
        }

        public byte[] modulus()
        {
            byte[] modulus = null;
            int keyHeaderIndex = content.IndexOf(keyHeader, StringComparison.Ordinal);
            int keyFooterIndex = content.IndexOf(keyFooter, StringComparison.Ordinal);
            if (-1 != keyHeaderIndex && -1 != keyFooterIndex && keyHeaderIndex < keyFooterIndex)
            {
                string key = content.Substring(keyHeaderIndex + keyHeader.Length, keyFooterIndex - keyHeaderIndex - keyHeader.Length).Trim();

                try
                {
                    // The provider is disposed as soon as the modulus is exported, so only the
                    // byte array leaves this method.
                    using (var rsaProvider = ParsePublicKey(key))
                    {
                        if (null != rsaProvider)
                        {
                            modulus = rsaProvider.ExportParameters(false).Modulus;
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

        private static RSACryptoServiceProvider ParsePublicKey(string publicKey)
        {
            byte[] keyBinary = Convert.FromBase64String(publicKey);
            int index = 0;
            byte[] mod = new byte[256];
            byte[] exponent = new byte[3];
            // The layout adds up to 33 prefix + 256 modulus + 2 marker + 3 exponent = 294 bytes,
            // so any other key size or exponent length is rejected here.
            if (294 != keyBinary.Length)
            {
                throw new ArgumentException("Public key length is not 294 bytes");
            }

            byte[] modulusPrefixReceived = new byte[modulusPrefix.Length];
            Buffer.BlockCopy(keyBinary, index, modulusPrefixReceived, 0, modulusPrefixReceived.Length);
            index += modulusPrefixReceived.Length;

            if (!modulusPrefix.SequenceEqual(modulusPrefixReceived))
            {
                throw new ArgumentException("Unexpected public key format");
            }

            // The length test above ensures that this copy and the ones after it stay inside the
            // 294 bytes.
            Buffer.BlockCopy(keyBinary, index, mod, 0, mod.Length);
            index += mod.Length;

            byte[] exponentMarkerReceived = new byte[exponentMarker.Length];
            Buffer.BlockCopy(keyBinary, index, exponentMarkerReceived, 0, exponentMarker.Length);
            index += exponentMarker.Length;

            if (!exponentMarker.SequenceEqual(exponentMarkerReceived))
            {
                throw new ArgumentException("Unexpected public key format.");
            }

            Buffer.BlockCopy(keyBinary, index, exponent, 0, exponent.Length);

            // ImportParameters below replaces whatever key this constructor sets up with the
            // parsed modulus and exponent.
            RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(2048);
            RSAParameters rsaKey = new RSAParameters
            {
                Modulus = mod,
                Exponent = exponent
            };
            rsaProvider.ImportParameters(rsaKey);

            return rsaProvider;
        }
    }
}
