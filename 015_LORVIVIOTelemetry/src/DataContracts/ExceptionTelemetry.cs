/*
 * Keeps only an exception's runtime type name and message, not the exception itself, and gives
 * each instance its own routing context.
 */
using System;
using LORVIVIO.Telemetry.DataContracts.Context;

namespace LORVIVIO.Telemetry.DataContracts
{
    /// <summary>
    /// Telemetry of an exception.
    /// </summary>
    public class ExceptionTelemetry : ITelemetry
    {
        public ExceptionTelemetry(Exception exception)
        {
            // Uses the runtime type's full name, such as System.InvalidOperationException; a null
            // exception throws here.
            ExceptionType = exception.GetType().FullName;
            Message = exception.Message;
        }

        public string ExceptionType { get; set; }

        public string Message { get; set; }

        public TelemetryContext Context { get; } = new TelemetryContext();
    }
}
