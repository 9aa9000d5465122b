/*
 * Reads and writes the command that provisions a recovery environment. Its wire layout is a 4-byte
 * counter, a 2-byte info version, a 256-byte modulus, a length byte followed by the username, a
 * length byte followed by the password, and the URI in every remaining byte. FromBytes reads these
 * fields in order and finds each later offset from the length bytes already read. GetBytes writes
 * the same sequence and recomputes both length bytes from the current strings.
 */
using System;
using System.Text;
using ixvevo.Platform.Shared.Helper;
using ixvevo.Platform.Shared.Logging;

namespace ixvevo.Platform.Shared.Bios.PlatformRecovery
{
    public class ProvisionCprRecoveryEnvironmentCommand
    {
        public uint OsRecoveryCounter;
        public ushort InfoVersion;
        /// <summary>
        /// The offsets in FromBytes assume this is exactly 256 bytes, and GetBytes copies it as it
        /// is, so the length must stay 256.
        /// </summary>
        public byte[] Modulus = new byte[256];
        /// <summary>
        /// Filled by FromBytes but not read by GetBytes, which derives the length from Username, so
        /// editing this field has no effect on output.
        /// </summary>
        public byte UsernameByteSize;
        public string Username;
        public byte PasswordByteSize;
        public string Password;
        public string Uri;

        /// <summary>
        /// Any parse failure is logged and swallowed, so callers get null rather than an exception
        /// or a partly filled object.
        /// </summary>
        public static ProvisionCprRecoveryEnvironmentCommand FromBytes(byte[] commandBytes)
        {
            HpLogger.Log.TraceIn();
            ProvisionCprRecoveryEnvironmentCommand cmd = new ProvisionCprRecoveryEnvironmentCommand();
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
                
                // Offset 262 follows the 4-byte counter, 2-byte version and 256-byte modulus (6 +
                // 256 = 262).
                cmd.UsernameByteSize = commandBytes[262];
                HpLogger.Log.Verbose($"username byte size: {cmd.UsernameByteSize}");

                var usernameBytes = new byte[cmd.UsernameByteSize];
                Array.Copy(commandBytes, 263, usernameBytes, 0, usernameBytes.Length);
                cmd.Username = Encoding.ASCII.GetString(usernameBytes);
                
                // For example, when UsernameByteSize is 5 the username fills 263-267 and the
                // password length byte is read at 268.
                cmd.PasswordByteSize = commandBytes[263 + cmd.UsernameByteSize];
                HpLogger.Log.Verbose($"password byte size: {cmd.PasswordByteSize}");

                var passwordBytes = new byte[cmd.PasswordByteSize];
                Array.Copy(commandBytes, 264 + cmd.UsernameByteSize, passwordBytes, 0, passwordBytes.Length);
                cmd.Password = Encoding.ASCII.GetString(passwordBytes);

                // With lengths 5 and 4 this gives 264 + 5 + 4 = 273, and the URI runs from there
                // to the last byte.
                var uriStart = 264 + cmd.UsernameByteSize + cmd.PasswordByteSize;
                // A buffer that stops short of uriStart makes this negative, and the negative
                // allocation below throws, which the catch turns into a null return.
                var uriByteSize = commandBytes.Length - uriStart;
                
                var uriBytes = new byte[uriByteSize];
                Array.Copy(commandBytes, uriStart, uriBytes, 0, uriByteSize);
                cmd.Uri = Encoding.ASCII.GetString(uriBytes);
                HpLogger.Log.Verbose($"uri: {cmd.Uri}");
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "VELLANEX Exception");
                // Discarding the half-filled object means callers see either a complete parse or
                // null.
                cmd = null;
            }
            
            return cmd;

        }

        public byte[] GetBytes()
        {
            var counterBytes = BitConverter.GetBytes(this.OsRecoveryCounter);
            var infoVersionBytes = BitConverter.GetBytes(this.InfoVersion);
            var usernameBytes = Encoding.ASCII.GetBytes(Username);
            // More than 255 encoded bytes makes Convert.ToByte throw, because one length byte
            // cannot hold it.
            var usernameByteSize = new byte[] { Convert.ToByte(usernameBytes.Length) };
            var passwordBytes = Encoding.ASCII.GetBytes(Password);
            var passwordByteSize = new byte[] { Convert.ToByte(passwordBytes.Length) };
            // Passing null here throws, and any character outside ASCII is encoded as '?'.
            var uriBytes = Encoding.ASCII.GetBytes(Uri);

            return ByteHelper.Combine(counterBytes, infoVersionBytes, Modulus, usernameByteSize, usernameBytes, passwordByteSize, passwordBytes, uriBytes);
        }
    }
}
