/*
 * Holds a dependency call's name and target, both set by the constructor, and gives each instance
 * its own routing context for callers to fill in.
 */
using LORVIVIO.Telemetry.DataContracts.Context;

namespace LORVIVIO.Telemetry.DataContracts
{
    /// <summary>
    /// Telemetry of a call to a dependency.
    /// </summary>
    public class DependencyTelemetry : ITelemetry
    {
        public DependencyTelemetry(string name, string target)
        {
            Name = name;
            Target = target;
        }

        public string Name { get; set; }

        public string Target { get; set; }

        public TelemetryContext Context { get; } = new TelemetryContext();
    }
}
