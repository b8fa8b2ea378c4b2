/*
 * Sends telemetry through the channel from the Elasticsearch factory to two local Elasticsearch
 * servers, then reads back what each stored. Each item carries its server address and compartment
 * key in its context. A flush sends one bulk request per address and puts each item in an index
 * named from its compartment. Refused items and unreachable servers are written to the test log,
 * while an unsupported item type throws from Flush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;
using Elasticsearch.StandIn;
using LORVIVIO.Telemetry;
using LORVIVIO.Telemetry.DataContracts;
using LORVIVIO.Telemetry.DataContracts.Context;
using LORVIVIO.Telemetry.ElasticSearch5;
using LORVIVIO.Telemetry.Extensibility;
using Xunit;

namespace LORVIVIO.Tests.Telemetry
{
    /// <summary>
    /// J15: the channel from ElasticSearchChannelFactory.CreateChannel against Elasticsearch stand-ins on 127.0.0.1.
    /// </summary>
    public class ElasticSearchChannelTests : IDisposable
    {
        private readonly TestLog _log = new TestLog();
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets two servers on fresh ports
        /// and its own channel, all closed in Dispose.
        /// </summary>
        private readonly ElasticsearchServer _server = new ElasticsearchServer(FreePort());
        private readonly ElasticsearchServer _otherServer = new ElasticsearchServer(FreePort());
        private readonly ITelemetryChannel _channel;

        public ElasticSearchChannelTests()
        {
            // The channel reports errors to the log passed in through the config, which the tests
            // then read from _log.Lines.
            _channel = new ElasticSearchChannelFactory().CreateChannel(new TelemetryConfig(_log));
        }

        public void Dispose()
        {
            _channel.Dispose();
            _server.Dispose();
            _otherServer.Dispose();
        }

        [Fact]
        public void FlushedTelemetryIsIndexedPerCompartmentInOneBulkRequestPerAddress()
        {
            _channel.Send(To(new EventTelemetry("Opened"), _server.Address, "Editor"));
            _channel.Send(To(new ExceptionTelemetry(new InvalidOperationException("Broken")), _server.Address, "Editor"));
            _channel.Send(To(new DependencyTelemetry("Load", "assets"), _otherServer.Address, "Build"));
            _channel.Send(To(new EventTelemetry("Built"), _otherServer.Address, "Build"));
            // The counts below show that the four items left as exactly one bulk request per
            // server.
            _channel.Flush();

            Assert.Empty(_log.Lines);
            Assert.Equal(1, _server.BulkRequests);
            Assert.Equal(1, _otherServer.BulkRequests);
            var editor = Search(_server.Address, "telemetry_editor_incoming");
            var build = Search(_otherServer.Address, "telemetry_build_incoming");
            // Exception items have no name field, so their message is read instead; the key Editor
            // lands in telemetry_editor_incoming, lowercased.
            Assert.Equal(new object[] { "Opened", "Broken" }, editor.Select(d => d.ContainsKey("name") ? d["name"] : d["message"]));
            Assert.Equal(new object[] { "Load", "Built" }, build.Select(d => d["name"]));
            // The stored context is an empty object even though address and compartment were set
            // on it.
            Assert.All(editor.Concat(build), d => Assert.Empty((Dictionary<string, object>)d["context"]));
        }

        [Fact]
        public void RejectedItemIsReportedWithOperationIndexAndStatus()
        {
            _channel.Send(To(new EventTelemetry("Opened"), _server.Address, "Editor"));
            _channel.Send(To(new EventTelemetry("Opened"), _server.Address, "bad*key"));
            _channel.Flush();

            var line = Assert.Single(_log.Lines);
            // The bad key goes into the index name as given; its refusal is logged with index and
            // status, while the good item in the same request is still indexed.
            Assert.Contains("refused index into index telemetry_bad*key_incoming (type _doc) with status 400: ", line);
            Assert.Single(Search(_server.Address, "telemetry_editor_incoming"));
        }

        [Fact]
        public void UnreachableAddressIsReported()
        {
            // No server is listening on a port just freed by FreePort, so the send fails and one
            // error line is logged instead of an exception.
            _channel.Send(To(new EventTelemetry("Opened"), new Uri("http://127.0.0.1:" + FreePort() + "/"), "Editor"));
            _channel.Flush();

            Assert.StartsWith("Error Telemetry: Server error processing telemetry messages: ", Assert.Single(_log.Lines));
        }

        [Fact]
        public void UnsupportedTelemetryFailsItsGroupBeforeSending()
        {
            _channel.Send(To(new EventTelemetry("Opened"), _server.Address, "Editor"));
            _channel.Send(To(new OtherTelemetry(), _server.Address, "Editor"));

            // The unknown type throws at Flush before any request is made, even for the valid item
            // bound for the same address.
            Assert.Throws<NotSupportedException>(() => _channel.Flush());
            Assert.Equal(0, _server.BulkRequests);
        }

        private class OtherTelemetry : ITelemetry
        {
            public TelemetryContext Context { get; } = new TelemetryContext();
        }

        private static ITelemetry To(ITelemetry telemetry, Uri address, string compartment)
        {
            telemetry.Context.ServiceAddress = address;
            telemetry.Context.CompartmentKey = compartment;
            return telemetry;
        }

        private static List<Dictionary<string, object>> Search(Uri address, string index)
        {
            using (var web = new WebClient())
            {
                var answer = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(web.DownloadString(new Uri(address, index + "/_search")));
                var hits = (object[])((Dictionary<string, object>)answer["hits"])["hits"];
                return hits.Select(h => (Dictionary<string, object>)((Dictionary<string, object>)h)["_source"]).ToList();
            }
        }

        /// <summary>
        /// Binding port 0 lets the OS choose a free loopback port, and the listener is stopped so
        /// the caller can use that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
