using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LORVIVIO.Telemetry.DataContracts;
using LORVIVIO.Telemetry.Extensibility;

namespace LORVIVIO.Telemetry.Channels
{
    /// <summary>
    /// Buffers telemetry in memory and hands it to the dispatcher in batches: when the buffer fills,
    /// every <see cref="TelemetryConfig.SendingInterval"/> and on <see cref="Flush"/>.
    /// </summary>
    public class MemoryBufferingChannel : ITelemetryChannel
    {
        #region Fields
        private readonly TelemetryConfig _config;
        private readonly ITelemetryDispatcher _dispatcher;
        private readonly object _bufferLock = new object();
        private readonly Timer _timer;
        private List<ITelemetry> _buffer = new List<ITelemetry>();

        #endregion

        #region Constructor
        public MemoryBufferingChannel(TelemetryConfig config, ITelemetryDispatcher dispatcher)
        {
            _config = config;
            _dispatcher = dispatcher;
            _timer = new Timer(_ => SendInBackground(TakeBuffer()), null, config.SendingInterval, config.SendingInterval);
        }
        #endregion

        #region ITelemetryChannel interface

        public void Send(ITelemetry item)
        {
            List<ITelemetry> fullBuffer = null;
            lock (_bufferLock)
            {
                _buffer.Add(item);
                if (_buffer.Count >= _config.MaxBufferSize)
                {
                    fullBuffer = _buffer;
                    _buffer = new List<ITelemetry>();
                }
            }
            if (fullBuffer != null)
            {
                SendInBackground(fullBuffer);
            }
        }

        /// <summary>
        /// Sends the buffered telemetry and waits for it; a failure of the dispatcher is thrown here.
        /// </summary>
        public void Flush()
        {
            var batch = TakeBuffer();
            if (batch.Count > 0)
            {
                _dispatcher.SendAsync(batch).GetAwaiter().GetResult();
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
            SendInBackground(TakeBuffer());
        }
        #endregion

        #region Private Members

        private List<ITelemetry> TakeBuffer()
        {
            lock (_bufferLock)
            {
                var batch = _buffer;
                _buffer = new List<ITelemetry>();
                return batch;
            }
        }

        private void SendInBackground(List<ITelemetry> batch)
        {
            if (batch.Count == 0)
            {
                return;
            }
            // Nobody waits for a background send, so its failure goes to the log.
            Task.Run(() => _dispatcher.SendAsync(batch)).ContinueWith(
                t => _config.Log.ToolException(t.Exception.GetBaseException(), "Sending {0} telemetry items failed.", batch.Count),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion
    }
}
