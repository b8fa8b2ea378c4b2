using System;
using LORVIVIO.Telemetry.DataContracts;

namespace LORVIVIO.Telemetry.Extensibility
{
    /// <summary>
    /// Carries telemetry from its user to where it is stored.
    /// </summary>
    public interface ITelemetryChannel : IDisposable
    {
        /// <summary>
        /// Hands a telemetry item to the channel for sending.
        /// </summary>
        void Send(ITelemetry item);

        /// <summary>
        /// Sends what the channel holds now and returns once that send is done.
        /// </summary>
        void Flush();
    }
}
