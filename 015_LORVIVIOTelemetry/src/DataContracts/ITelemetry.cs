using LORVIVIO.Telemetry.DataContracts.Context;

namespace LORVIVIO.Telemetry.DataContracts
{
    /// <summary>
    /// A telemetry item.
    /// </summary>
    public interface ITelemetry
    {
        /// <summary>
        /// Where the item is sent to.
        /// </summary>
        TelemetryContext Context { get; }
    }
}
