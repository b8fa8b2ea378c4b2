using LORVIVIO.Telemetry.Channels;
using LORVIVIO.Telemetry.Logging;

namespace LORVIVIO.Telemetry.ElasticSearch5
{
    /// <summary>
    /// Defines a factory for creating <see cref="LORVIVIO.Telemetry.Extensibility.ITelemetryChannel"/> instances that targets Elasticsearch.
    /// </summary>
    public class ElasticSearchChannelFactory : ITelemetryChannelFactory
    {
        #region Public Methods

        /// <summary>
        /// Creates a new channel instance based on the given configuration.
        /// </summary>
        /// <param name="config"> The configuration to use with the channel. </param>
        public LORVIVIO.Telemetry.Extensibility.ITelemetryChannel CreateChannel(TelemetryConfig config)
        {
            // The message source is shared: the dispatcher reports server failures through it, and
            // it is built from the same configuration the channel receives.
            IMessageSource messageSource = new MessageSource(config);
            var dispatcher = new ElasticsearchDispatcher(messageSource);
            // The channel buffers telemetry in memory and hands batches to the dispatcher for
            // sending.
            return new MemoryBufferingChannel(config, dispatcher);
        }
        #endregion
    }
}
