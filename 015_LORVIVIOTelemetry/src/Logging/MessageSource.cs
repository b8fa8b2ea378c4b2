/*
 * Turns the two telemetry failure reports into error entries in the configuration's log, each
 * tagged with one context string.
 */
using LORVIVIO.Base.Logging;

namespace LORVIVIO.Telemetry.Logging
{
    /// <summary>
    /// Reports telemetry failures to the log of the configuration.
    /// </summary>
    public class MessageSource : IMessageSource
    {
        #region Fields
        private const string LogContext = "Telemetry";
        private readonly ILog _log;

        #endregion

        #region Constructor
        public MessageSource(TelemetryConfig config)
        {
            _log = config.Log;
        }
        #endregion

        #region IMessageSource interface

        public void ServerErrorProcessingTelemetryMessages(string message)
        {
            _log.ToolErrorCtx(LogContext, "Server error processing telemetry messages: {0}", message);
        }

        public void ServerErrorResponseReceived(string operation, string error, string index, string type, int status)
        {
            // The arguments are reordered to match the format: operation is {0}, index {1}, type
            // {2}, status {3} and the error text {4}.
            _log.ToolErrorCtx(LogContext, "Server refused {0} into index {1} (type {2}) with status {3}: {4}", operation, index, type, status, error);
        }
        #endregion
    }
}
