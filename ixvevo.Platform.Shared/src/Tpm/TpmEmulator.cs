// Stand-in for the TPM, used only in emulation.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ixvevo.Platform.Shared.Bios.P21;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace ixvevo.Platform.Shared.Tpm
{
    /// <summary>
    /// Stands in for the TPM in emulation (SystemInterface.EmulationEnabled): the P21 sign and KEK
    /// RSA-2048 keys are kept in software, in the registry under HKLM\Software\HP\TpmEmulator, and
    /// are unlocked with the keyAuth fixed when they were generated.
    /// </summary>
    internal sealed class TpmEmulator : ITpm
    {
        private const string RegistryKey = @"Software\HP\TpmEmulator";
        private const string SignKeyValue = "P21SignKey";
        private const string KekKeyValue = "P21KekKey";
        private const string KeyAuthValue = "P21KeyAuth";
        private const string ManifestHashValue = "NvManifestHash";
        private const string ManifestHashAuthValue = "NvManifestHashAuth";
        private const string Pcr6Value = "Pcr6";

        public TpmReturnCode GenerateP21Keys(byte[] keyAuth, out byte[] p21SignMod, out byte[] p21KekMod)
        {
            // Both moduli stay null unless generation succeeds, so callers must check the return
            // code before using them.
            p21SignMod = p21KekMod = null;
            var ret = GenerateP21Keys(keyAuth);
            if (ret == TpmReturnCode.Success)
            {
                // The moduli are read back from the registry values just written, not taken from
                // the generated pairs.
                GetSignModulus(out p21SignMod);
                GetKekModulus(out p21KekMod);
            }

            return ret;
        }

        public TpmReturnCode GenerateP21Keys(byte[] keyAuth)
        {
            HpLogger.Log.TraceIn();
            // Each call replaces both keys and the keyAuth, so signatures and moduli from an
            // earlier generation no longer match.
            Set(SignKeyValue, NewKey());
            Set(KekKeyValue, NewKey());
            Set(KeyAuthValue, keyAuth);
            HpLogger.Log.TraceOut();
            return TpmReturnCode.Success;
        }

        public TpmReturnCode SignWithP21SignKey(byte[] keyAuth, byte[] data, out byte[] signedData)
        {
            return Sign(keyAuth, SignKeyValue, data, out signedData);
        }

        public TpmReturnCode SignWithP21KekKey(byte[] keyAuth, byte[] data, out byte[] signedData)
        {
            return Sign(keyAuth, KekKeyValue, data, out signedData);
        }

        public TpmReturnCode ExtendPcr6()
        {
            // An unset PCR starts as 32 zero bytes, the size of a SHA-256 digest.
            var pcr = Get(Pcr6Value) ?? new byte[32];
            using (var sha = SHA256.Create())
            {
                // The new value is SHA-256 of the old value followed by the ASCII bytes of "PCR6",
                // so every call changes it and the result depends on how many extends came before.
                Set(Pcr6Value, sha.ComputeHash(ByteHelper.Combine(pcr, Encoding.ASCII.GetBytes("PCR6"))));
            }

            return TpmReturnCode.Success;
        }

        /// <summary>
        /// Self-signed with the KEK itself, valid for ten years.
        /// </summary>
        public TpmReturnCode CreateKekCertificate(byte[] keyAuth, out X509Certificate cert)
        {
            cert = null;
            RsaPrivateCrtKeyParameters key;
            var ret = Unlock(keyAuth, KekKeyValue, out key);
            if (ret != TpmReturnCode.Success)
            {
                return ret;
            }

            var name = new X509Name("CN=P21 KEK");
            var generator = new X509V3CertificateGenerator();
            // The serial comes from the current tick count, so two certificates made within one
            // tick share a serial.
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Backdating by a day lets a verifier whose clock runs up to a day behind accept the
            // certificate at once.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            // Only the modulus and public exponent go into the certificate; the private key only
            // signs it.
            generator.SetPublicKey(new RsaKeyParameters(false, key.Modulus, key.PublicExponent));
            cert = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key));
            return TpmReturnCode.Success;
        }

        public bool DeleteP21Keys()
        {
            Set(SignKeyValue, null);
            Set(KekKeyValue, null);
            Set(KeyAuthValue, null);
            return true;
        }

        public ManagementState IsRemotelyManaged(P21State p21state)
        {
            byte[] modulus;
            // Without a local sign key there is nothing to match against the firmware's P21 state.
            if (GetSignModulus(out modulus) != TpmReturnCode.Success)
            {
                return ManagementState.RemotelyManagedWithoutLocalKeys;
            }

            // The unsigned modulus of a 2048-bit key is 256 bytes, the length of P21Sign, so equal
            // keys compare equal byte for byte.
            return modulus.SequenceEqual(p21state.P21Sign)
                ? ManagementState.LocallyManaged
                : ManagementState.RemotelyManagedPublicModulusDontMatch;
        }

        public TpmReturnCode GetKekModulus(out byte[] modulus)
        {
            return GetModulus(KekKeyValue, out modulus);
        }

        public TpmReturnCode GetSignModulus(out byte[] modulus)
        {
            return GetModulus(SignKeyValue, out modulus);
        }

        /// <summary>
        /// The first authValue written guards the NV hash; a different one is refused.
        /// </summary>
        public TpmReturnCode SaveManifestHash(byte[] hash, byte[] authValue)
        {
            // No stored auth means a first write, and any authValue is accepted and kept.
            var auth = Get(ManifestHashAuthValue);
            if (auth != null && !auth.SequenceEqual(authValue))
            {
                return TpmReturnCode.InvalidPin;
            }

            Set(ManifestHashAuthValue, authValue);
            Set(ManifestHashValue, hash);
            return TpmReturnCode.Success;
        }

        public bool IsManifestHashCorrect(byte[] hash)
        {
            var stored = Get(ManifestHashValue);
            return stored != null && stored.SequenceEqual(hash);
        }

        public bool DeleteNvHash()
        {
            Set(ManifestHashValue, null);
            Set(ManifestHashAuthValue, null);
            return true;
        }

        public void Dispose()
        {
        }

        private static byte[] NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            // Public exponent 65537, a 2048-bit modulus, and certainty 80 for the prime tests.
            generator.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), new SecureRandom(), 2048, 80));
            // Stored as DER PKCS#8 PrivateKeyInfo, the form PrivateKeyFactory.CreateKey reads back
            // in Unlock and GetModulus.
            return PrivateKeyInfoFactory.CreatePrivateKeyInfo(generator.GenerateKeyPair().Private).GetDerEncoded();
        }

        private static TpmReturnCode Unlock(byte[] keyAuth, string keyValue, out RsaPrivateCrtKeyParameters key)
        {
            key = null;
            var stored = Get(keyValue);
            if (stored == null)
            {
                return TpmReturnCode.KeyNotFound;
            }

            // The key is looked up before the auth is checked, so a missing key gives KeyNotFound
            // whatever keyAuth is passed.
            if (keyAuth == null || !keyAuth.SequenceEqual(Get(KeyAuthValue)))
            {
                HpLogger.Log.Warning("TPM emulator: wrong keyAuth");
                return TpmReturnCode.InvalidPin;
            }

            key = (RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(stored);
            return TpmReturnCode.Success;
        }

        /// <summary>
        /// SHA-256 with PKCS#1 v1.5 padding; the signature is as long as the modulus (256 bytes).
        /// </summary>
        private static TpmReturnCode Sign(byte[] keyAuth, string keyValue, byte[] data, out byte[] signedData)
        {
            signedData = null;
            RsaPrivateCrtKeyParameters key;
            var ret = Unlock(keyAuth, keyValue, out key);
            if (ret != TpmReturnCode.Success)
            {
                return ret;
            }

            var signer = SignerUtilities.GetSigner("SHA256WITHRSA");
            signer.Init(true, key);
            signer.BlockUpdate(data, 0, data.Length);
            signedData = signer.GenerateSignature();
            return TpmReturnCode.Success;
        }

        private static TpmReturnCode GetModulus(string keyValue, out byte[] modulus)
        {
            modulus = null;
            var stored = Get(keyValue);
            if (stored == null)
            {
                return TpmReturnCode.KeyNotFound;
            }

            // ToByteArrayUnsigned drops the sign byte, so a 2048-bit modulus gives 256 bytes.
            modulus = ((RsaPrivateCrtKeyParameters)PrivateKeyFactory.CreateKey(stored)).Modulus.ToByteArrayUnsigned();
            return TpmReturnCode.Success;
        }

        private static byte[] Get(string name)
        {
            try
            {
                using (var reader = RegistryHelper.LocalMachineRead(RegistryKey))
                {
                    // A missing value reads as null, which callers treat as a missing key, an
                    // unset PCR or no stored hash.
                    return reader.Get(name, (byte[])null);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from the read counts as an absent value as well.
                return null;
            }
        }

        private static void Set(string name, byte[] value)
        {
            using (var writer = RegistryHelper.LocalMachine(RegistryKey))
            {
                if (value == null)
                {
                    // Null removes the registry value instead of storing an empty one; the Delete
                    // methods clear state this way.
                    writer.DeleteValue(name);
                    return;
                }

                writer.Set(name, value);
            }
        }
    }
}
