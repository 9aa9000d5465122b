/*
 * Declares a key abstraction whose only member returns the RSA modulus as a byte array.
 */
namespace ixvevo.OBVIZA.CPR.Helper.Rsa
{
    public interface IRsaKey
    {
        byte[] modulus();
    }
}
