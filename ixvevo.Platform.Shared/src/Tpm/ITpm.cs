using ixvevo.Platform.Shared.Bios.P21;
using Org.BouncyCastle.X509;
using System;

namespace ixvevo.Platform.Shared.Tpm
{
    /// <summary>
    /// Wrapper for the TPM functionality used by the BIOS and HDDSecurity plugin.
    /// </summary>
    interface ITpm : IDisposable
    {
        /// <summary>
        /// This overload returns both public moduli; the overload without outs only generates the
        /// keys.
        /// </summary>
        TpmReturnCode GenerateP21Keys(byte[] keyAuth, 
                                      out byte[] p21SignMod, 
                                      out byte[] p21KekMod);

        /// <summary>
        /// keyAuth is the authorization value for the key; a wrong value gives a non-Success
        /// TpmReturnCode instead of an exception.
        /// </summary>
        TpmReturnCode SignWithP21SignKey(byte[] keyAuth, byte[] data, out byte[] signedData);

        TpmReturnCode SignWithP21KekKey(byte[] keyAuth, byte[] data, out byte[] signedData);

        /// <summary>
        /// Extends the TPM's PCR 6 with a fixed data.
        /// </summary>
        /// <returns>Success.</returns>
        TpmReturnCode ExtendPcr6();

        /// <summary>
        /// Generates a KEK certificate with properties according to the VELLANEX spec.
        /// </summary>
        /// <param name="keyAuth">
        /// Authorization data for the key to sign the manifest.
        /// </param>
        /// <param name="cert">
        /// Certificate that can be used to verify the signature.
        /// </param>
        TpmReturnCode CreateKekCertificate(byte[] keyAuth, out X509Certificate cert);

        /// <summary>
        /// Deletes all key using the special handles.
        /// </summary>
        bool DeleteP21Keys();


        /// <summary>
        /// Compares the TPM keys with p21state to decide which ManagementState applies.
        /// </summary>
        ManagementState IsRemotelyManaged(P21State p21state);
        TpmReturnCode GenerateP21Keys(byte[] keyAuth);
        /// <summary>
        /// The out value is the public modulus of the key; the KEK and sign keys are read separately.
        /// </summary>
        TpmReturnCode GetKekModulus(out byte[] modulus);
        TpmReturnCode GetSignModulus(out byte[] modulus);
        /// <summary>
        /// The stored hash is later checked with IsManifestHashCorrect; authValue guards the NV
        /// storage.
        /// </summary>
        TpmReturnCode SaveManifestHash(byte[] hash, 
                                       byte[] authValue);
        /// <summary>
        /// Returns a plain bool, so a missing NV hash and a mismatch look the same to the caller.
        /// </summary>
        bool          IsManifestHashCorrect(byte[] hash);
        bool          DeleteNvHash();
    }
}
