/*
 * Sends buffered telemetry to Elasticsearch in bulk. SendAsync groups messages by their context's
 * service address, then builds a client and one bulk request for each group. It awaits each bulk
 * call in turn and reports transport failures or per-item errors through the message source. Each
 * message becomes an index operation whose index name comes from its compartment key, and only
 * event, exception and dependency telemetry are accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Nest;
using LORVIVIO.Telemetry.Channels;
using LORVIVIO.Telemetry.DataContracts;
using LORVIVIO.Telemetry.Logging;

namespace LORVIVIO.Telemetry.ElasticSearch5
{
    /// <summary>
    /// Implements telemetry dispatching, which submits telemetry to Elasticsearch.
    /// </summary>
    internal class ElasticsearchDispatcher : ITelemetryDispatcher
    {
        #region Fields
        /// <summary>
        /// Receives reports about failed bulk requests; it is set once in the constructor and is
        /// never null.
        /// </summary>
        private readonly IMessageSource _messageSource;

        #endregion

        #region Constructor
        internal ElasticsearchDispatcher(IMessageSource messageSource)
        {
            if (messageSource == null)
            {
                throw new ArgumentNullException(nameof(messageSource));
            }
            _messageSource = messageSource;
        }
        #endregion
        #region ITelemetryDispatcher interface

        /// <summary>
        /// Sendt asynchonously the telemetry to the desired endpoint.
        /// </summary>
        public async Task SendAsync(IList<ITelemetry> telemetryMessages)
        {
            // Grouping by service address lets one batch target several clusters; for example,
            // five messages spread over two addresses yield two bulk calls, awaited one after
            // another.
            var telemetryMessageGroup = telemetryMessages.GroupBy(item => item.Context.ServiceAddress);
            foreach (var grouping in telemetryMessageGroup)
            {
                // A new client with its own settings is built for each group on every send.
                var client = CreateElasticClient(grouping.Key);
                var request = CreateBulkRequest(grouping);
                var response = await client.BulkAsync(request).ConfigureAwait(false);

                ProcessBulkResponse(response);
            }
        }
        #endregion

        #region Private Members

        private IBulkOperation CreateBulkOperation(ITelemetry telemetryMessage)
        {
            IBulkOperation result;
            if (telemetryMessage is EventTelemetry eventTelemetry)
            {
                result = new BulkIndexOperation<EventTelemetry>(eventTelemetry);
            }
            else if (telemetryMessage is ExceptionTelemetry exceptionTelemetry)
            {
                result = new BulkIndexOperation<ExceptionTelemetry>(exceptionTelemetry);
            }
            else if (telemetryMessage is DependencyTelemetry dependencyTelemetry)
            {
                result = new BulkIndexOperation<DependencyTelemetry>(dependencyTelemetry);
            }
            else
            {
                // Any other telemetry type throws out of SendAsync before the current group's
                // request is sent, while groups already processed have been sent.
                throw new NotSupportedException("Unsupported telemetry type encountered.");
            }
            // For example, a compartment key of "Orders" yields the index
            // "telemetry_orders_incoming"; ToLower uses the current culture.
            result.Index = $"telemetry_{telemetryMessage.Context.CompartmentKey.ToLower()}_incoming";
            return result;
        }

        private IList<IBulkOperation> CreateBulkOperations(IEnumerable<ITelemetry> telemetryMessages)
        {
            var operations = new List<IBulkOperation>();
            foreach (var item in telemetryMessages)
            {
                operations.Add(CreateBulkOperation(item));
            }
            return operations;
        }

        private BulkRequest CreateBulkRequest(IEnumerable<ITelemetry> telemetryMessages)
        {
            // Refresh.True asks Elasticsearch to make the indexed documents searchable before the
            // bulk call returns.
            return new BulkRequest
            {
                Refresh = Refresh.True,
                Operations = new BulkOperationsCollection<IBulkOperation>(CreateBulkOperations(telemetryMessages))
            };
        }

        private static IElasticClient CreateElasticClient(Uri serviceAddress)
        {
            return new ElasticClient(CreateElasticSettings(serviceAddress));
        }

        private static ConnectionSettings CreateElasticSettings(Uri serviceAddress)
        {
            var settings = new ConnectionSettings(serviceAddress);

            // The compartment key and service address are used only to route the message, so they
            // are left out of the stored document.
            settings.DefaultMappingFor<Telemetry.DataContracts.Context.TelemetryContext>(
                    m => m
                    .Ignore(x => x.CompartmentKey)
                    .Ignore(x => x.ServiceAddress));

            return settings;
        }

        private void ProcessBulkResponse(BulkResponse response)
        {
            // A transport-level exception is reported once, and per-item errors are then not
            // inspected.
            if (response.OriginalException != null)
            {
                this._messageSource.ServerErrorProcessingTelemetryMessages(response.OriginalException.Message);
            }
            else if (response.Errors)
            {
                // Each failed item is reported separately, with its operation, error, index, type
                // and status.
                foreach (var item in response.ItemsWithErrors)
                {
                    this._messageSource.ServerErrorResponseReceived(item.Operation, item.Error.ToString(), item.Index, item.Type, item.Status);
                }
            }
        }

        #endregion

    }
}
