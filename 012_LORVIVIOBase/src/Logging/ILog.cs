using System;

namespace LORVIVIO.Base.Logging
{
    /// <summary>
    /// Tool log. Every constructor takes one from its caller (the editor, the example or a test).
    /// The Ctx forms take a context string first; the exception forms take the exception first.
    /// </summary>
    public interface ILog
    {
        void ToolError(string message, params object[] args);

        void ToolErrorCtx(string context, string message, params object[] args);

        void ToolException(Exception ex, string message, params object[] args);

        void ToolExceptionCtx(string context, Exception ex, string message, params object[] args);

        void ToolExceptionAsWarning(Exception ex, string message, params object[] args);

        void MessageCtx(string context, string message, params object[] args);

        void Warning(string message, params object[] args);
    }
}
