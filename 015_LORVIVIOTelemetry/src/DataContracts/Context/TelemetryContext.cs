using System;

namespace LORVIVIO.Telemetry.DataContracts.Context
{
    /// <summary>
    /// Routing of a telemetry item.
    /// </summary>
    public class TelemetryContext
    {
        /// <summary>
        /// The Elasticsearch address the item goes to.
        /// </summary>
        public Uri ServiceAddress { get; set; }

        /// <summary>
        /// The compartment the item belongs to; it names the index.
        /// </summary>
        public string CompartmentKey { get; set; }
    }
}
