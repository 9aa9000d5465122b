using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ixvevo.Platform.Shared.Logging
{
    /// <summary>
    /// A log that hands every entry to its listeners, which decide what they keep.
    /// </summary>
    public class hpLog
    {
        public List<LogListener> Listeners { get; } = new List<LogListener>();

        /// <summary>
        /// The compiler fills member with the calling member's name; pass it only to log on behalf
        /// of another member.
        /// </summary>
        public void TraceIn([CallerMemberName] string member = "")
        {
            Write(Level.TraceIn, "> " + member, null);
        }

        public void TraceOut(string message = null, [CallerMemberName] string member = "")
        {
            // A null message adds nothing; TraceOut("Return: Success") in ProvisionKekCertificate
            // writes "< ProvisionKekCertificate Return: Success".
            Write(Level.TraceOut, "< " + member + (message == null ? string.Empty : " " + message), null);
        }

        public void Verbose(string format, params object[] args)
        {
            Write(Level.Verbose, format, args);
        }

        public void Information(string format, params object[] args)
        {
            Write(Level.Information, format, args);
        }

        public void Warning(string format, params object[] args)
        {
            Write(Level.Warning, format, args);
        }

        public void Error(string format, params object[] args)
        {
            Write(Level.Error, format, args);
        }

        public void Exception(Exception exception, string message)
        {
            // Passed without arguments, so braces in the exception text are not read as format
            // items.
            Write(Level.Error, message + Environment.NewLine + exception, null);
        }

        private void Write(Level level, string format, object[] args)
        {
            // A message without arguments is taken as it is, so braces in it need no escaping.
            var message = args != null && args.Length > 0 ? string.Format(format, args) : format;
            foreach (var listener in Listeners)
            {
                listener.Write(level, message);
            }
        }
    }

    public abstract class LogListener
    {
        public abstract void Write(Level level, string message);
    }
}
