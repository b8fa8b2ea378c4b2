/*
 * Records each logged message as a line prefixed with its kind, plus the exception's message for
 * exception calls, so tests can assert on what was reported.
 */
using System;
using System.Collections.Generic;
using LORVIVIO.Base.Logging;

namespace LORVIVIO.Tests
{
    /// <summary>
    /// The caller's log: keeps every line so a test can read what was reported.
    /// </summary>
    public class TestLog : ILog
    {
        public readonly List<string> Lines = new List<string>();

        private void Add(string kind, string message, object[] args)
        {
            // The lock keeps adds from several threads from interleaving in the list.
            lock (Lines)
            {
                // Formatting happens only when arguments are given, so a message with literal
                // braces and no arguments is kept as is; ToolError("x {0}", 1) becomes "Error: x
                // 1".
                Lines.Add(kind + ": " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
            }
        }

        public void ToolError(string message, params object[] args) => Add("Error", message, args);
        public void ToolErrorCtx(string context, string message, params object[] args) => Add("Error " + context, message, args);
        public void ToolException(Exception ex, string message, params object[] args) => Add("Exception " + ex.Message, message, args);
        public void ToolExceptionCtx(string context, Exception ex, string message, params object[] args) => Add("Exception " + context + " " + ex.Message, message, args);
        public void ToolExceptionAsWarning(Exception ex, string message, params object[] args) => Add("Warning " + ex.Message, message, args);
        public void MessageCtx(string context, string message, params object[] args) => Add("Message " + context, message, args);
        public void Warning(string message, params object[] args) => Add("Warning", message, args);
    }
}
