using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace ixvevo.Platform.Shared.Helper
{
    public static class ByteHelper
    {
        /// <summary>
        /// Copies length elements starting at index into a new array.
        /// </summary>
        public static T[] SubArray<T>(T[] data, int index, int length)
        {
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Joins the arrays in the given order.
        /// </summary>
        public static byte[] Combine(params byte[][] arrays)
        {
            var length = 0;
            foreach (var array in arrays)
            {
                length += array.Length;
            }

            var result = new byte[length];
            var offset = 0;
            foreach (var array in arrays)
            {
                Buffer.BlockCopy(array, 0, result, offset, array.Length);
                offset += array.Length;
            }

            return result;
        }

        /// <summary>
        /// SHA-256 of the UTF-16 characters of the secure string; the plain characters only live in
        /// unmanaged memory that is zeroed again.
        /// </summary>
        public static byte[] SecureStringToHashedByteArray(this SecureString secureString)
        {
            var bytes = new byte[secureString.Length * 2];
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                Marshal.Copy(pointer, bytes, 0, bytes.Length);
                using (var sha = SHA256.Create())
                {
                    return sha.ComputeHash(bytes);
                }
            }
            finally
            {
                Array.Clear(bytes, 0, bytes.Length);
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }
    }
}
