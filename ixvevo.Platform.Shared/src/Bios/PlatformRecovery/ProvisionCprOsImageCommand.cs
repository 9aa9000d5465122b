/*
 * Parses and builds a variable-length command that carries a recovery counter, an info version, a
 * 256-byte modulus, length-prefixed ASCII username and password, and a URI that fills the rest of
 * the buffer. FromBytes walks the buffer in order, and each offset after the username depends on
 * the length bytes read before it. GetBytes emits the same order, so a parsed command
 * re-serializes to the same layout.
 */
using System;
using System.Text;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    public class ProvisionCprOsImageCommand
    {
        public uint OsRecoveryCounter;
        public ushort InfoVersion;
        /// <summary>
        /// GetBytes writes this array as it is, so any length other than 256 shifts every later
        /// field and FromBytes would misread the result.
        /// </summary>
        public byte[] Modulus = new byte[256];
        /// <summary>
        /// Set only by FromBytes; GetBytes ignores it and recomputes the length from Username.
        /// </summary>
        public byte UsernameByteSize;
        public string Username;
        public byte PasswordByteSize;
        public string Password;
        public string Uri;

        /// <summary>
        /// Exceptions are logged and swallowed; a truncated or malformed buffer returns null.
        /// </summary>
        public static ProvisionCprOsImageCommand FromBytes(byte[] commandBytes)
        {
            HpLogger.Log.TraceIn();
            ProvisionCprOsImageCommand cmd = new ProvisionCprOsImageCommand();
            try
            {
                HpLogger.Log.Verbose($"command byte size: {commandBytes.Length}");

                // Parse
                cmd.OsRecoveryCounter = BitConverter.ToUInt32(commandBytes, 0);
                HpLogger.Log.Verbose($"osRecoveryCounter: {cmd.OsRecoveryCounter}");

                cmd.InfoVersion = BitConverter.ToUInt16(commandBytes, 4);
                HpLogger.Log.Verbose($"infoVersion: {cmd.InfoVersion}");

                Array.Copy(commandBytes, 6, cmd.Modulus, 0, cmd.Modulus.Length);
                HpLogger.Log.Verbose($"modulus size: {cmd.Modulus.Length}");
                
                // The username length byte sits right after the modulus, which occupies bytes
                // 6-261.
                cmd.UsernameByteSize = commandBytes[262];
                HpLogger.Log.Verbose($"username byte size: {cmd.UsernameByteSize}");

                var usernameBytes = new byte[cmd.UsernameByteSize];
                Array.Copy(commandBytes, 263, usernameBytes, 0, usernameBytes.Length);
                cmd.Username = Encoding.ASCII.GetString(usernameBytes);
                
                // Example: with a 2-byte username at 263-264, the password length is at 265 and
                // the password starts at 266.
                cmd.PasswordByteSize = commandBytes[263 + cmd.UsernameByteSize];
                HpLogger.Log.Verbose($"password byte size: {cmd.PasswordByteSize}");

                var passwordBytes = new byte[cmd.PasswordByteSize];
                Array.Copy(commandBytes, 264 + cmd.UsernameByteSize, passwordBytes, 0, passwordBytes.Length);
                cmd.Password = Encoding.ASCII.GetString(passwordBytes);

                // With username "ab" and password "xyz" this is 264 + 2 + 3 = 269, and every byte
                // from 269 to the end becomes the URI, which is empty when the buffer ends right
                // there.
                var uriStart = 264 + cmd.UsernameByteSize + cmd.PasswordByteSize;
                // When the buffer ends before uriStart this goes negative, and the array
                // allocation below throws into the catch, so FromBytes returns null.
                var uriByteSize = commandBytes.Length - uriStart;
                
                var uriBytes = new byte[uriByteSize];
                Array.Copy(commandBytes, uriStart, uriBytes, 0, uriByteSize);
                // ASCII decoding turns each byte above 0x7F into '?', so non-ASCII bytes do not
                // survive a round trip.
                cmd.Uri = Encoding.ASCII.GetString(uriBytes);
                HpLogger.Log.Verbose($"uri: {cmd.Uri}");
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "VELLANEX Exception");
                cmd = null;
            }
            
            return cmd;

        }

        public byte[] GetBytes()
        {
            var counterBytes = BitConverter.GetBytes(this.OsRecoveryCounter);
            var infoVersionBytes = BitConverter.GetBytes(this.InfoVersion);
            var usernameBytes = Encoding.ASCII.GetBytes(Username);
            // Convert.ToByte throws OverflowException when the encoded username is longer than 255
            // bytes, so longer values cannot be serialized.
            var usernameByteSize = new byte[] { Convert.ToByte(usernameBytes.Length) };
            var passwordBytes = Encoding.ASCII.GetBytes(Password);
            var passwordByteSize = new byte[] { Convert.ToByte(passwordBytes.Length) };
            // Username, Password and Uri must be non-null here, because the string overload of
            // Encoding.ASCII.GetBytes throws on null.
            var uriBytes = Encoding.ASCII.GetBytes(Uri);

            // The URI gets no length prefix, because the reader takes everything after the
            // password as the URI.
            return ByteHelper.Combine(counterBytes, infoVersionBytes, Modulus, usernameByteSize, usernameBytes, passwordByteSize, passwordBytes, uriBytes);
        }
    }
}
