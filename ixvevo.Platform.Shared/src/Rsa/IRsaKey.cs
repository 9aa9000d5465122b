namespace ixvevo.Platform.Shared.Rsa
{
    /// <summary>
    /// Interface for all our different Rsa key types we handle using the <see cref="RsaService"/>.
    /// </summary>
    public interface IRsaKey
    {
        /// <summary>
        /// Modulus of the key.
        /// </summary>
        /// <returns>Modulus of the key</returns>
        byte[] modulus();
    }
}
