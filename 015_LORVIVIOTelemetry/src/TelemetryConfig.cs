using System;
using LORVIVIO.Base.Logging;

namespace LORVIVIO.Telemetry
{
    /// <summary>
    /// Configuration shared by a telemetry channel and the message source that reports its failures.
    /// </summary>
    public class TelemetryConfig
    {
        #region Constructor
        public TelemetryConfig(ILog log)
        {
            Log = log;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The log that telemetry failures are reported to.
        /// </summary>
        public ILog Log { get; }

        /// <summary>
        /// Number of telemetry items buffered before the channel sends them.
        /// </summary>
        public int MaxBufferSize { get; set; } = 500;

        /// <summary>
        /// Time after which buffered telemetry is sent even though the buffer has not filled.
        /// </summary>
        public TimeSpan SendingInterval { get; set; } = TimeSpan.FromSeconds(30);

        #endregion
    }
}
