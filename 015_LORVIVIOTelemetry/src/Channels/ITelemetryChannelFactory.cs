using LORVIVIO.Telemetry.Extensibility;

namespace LORVIVIO.Telemetry.Channels
{
    /// <summary>
    /// Creates the channel telemetry is sent through.
    /// </summary>
    public interface ITelemetryChannelFactory
    {
        ITelemetryChannel CreateChannel(TelemetryConfig config);
    }
}
