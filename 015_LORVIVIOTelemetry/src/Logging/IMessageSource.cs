namespace LORVIVIO.Telemetry.Logging
{
    /// <summary>
    /// Reports the failures met while telemetry is sent.
    /// </summary>
    public interface IMessageSource
    {
        /// <summary>
        /// The telemetry could not be sent or its answer not read.
        /// </summary>
        void ServerErrorProcessingTelemetryMessages(string message);

        /// <summary>
        /// The server refused one telemetry item.
        /// </summary>
        void ServerErrorResponseReceived(string operation, string error, string index, string type, int status);
    }
}
