using System.Collections.Generic;
using System.Threading.Tasks;
using LORVIVIO.Telemetry.DataContracts;

namespace LORVIVIO.Telemetry.Channels
{
    /// <summary>
    /// Submits batches of telemetry to their endpoint.
    /// </summary>
    public interface ITelemetryDispatcher
    {
        Task SendAsync(IList<ITelemetry> telemetryMessages);
    }
}
