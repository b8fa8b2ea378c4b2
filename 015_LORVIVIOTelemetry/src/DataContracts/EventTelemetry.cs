/*
 * Holds an event's name, set by the constructor, and gives each instance its own routing context.
 */
using LORVIVIO.Telemetry.DataContracts.Context;

namespace LORVIVIO.Telemetry.DataContracts
{
    /// <summary>
    /// Telemetry of a named event.
    /// </summary>
    public class EventTelemetry : ITelemetry
    {
        public EventTelemetry(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public TelemetryContext Context { get; } = new TelemetryContext();
    }
}
