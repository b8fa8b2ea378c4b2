// Stand-in for an Elasticsearch 7.x server, which this machine does not have: an HTTP server on 127.0.0.1
// answering what LORVIVIO.Telemetry.ElasticSearch5's client asks (the root endpoint of the product check,
// _bulk with index actions) and _search on an index so the stored documents can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Elasticsearch.StandIn
{
    public sealed class ElasticsearchServer : IDisposable
    {
        private static readonly char[] InvalidIndexChars = { '\\', '/', '*', '?', '"', '<', '>', '|', ' ', ',', '#' };
        private readonly HttpListener _listener = new HttpListener();
        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private readonly Dictionary<string, List<KeyValuePair<string, object>>> _indices = new Dictionary<string, List<KeyValuePair<string, object>>>();
        private int _seqNo;

        public ElasticsearchServer(int port)
        {
            Address = new Uri("http://127.0.0.1:" + port + "/");
            _listener.Prefixes.Add(Address.ToString());
            _listener.Start();
            Task.Run(Serve);
        }

        public Uri Address { get; }

        /// <summary>Number of _bulk requests received.</summary>
        public int BulkRequests { get; private set; }

        public void Dispose() => _listener.Close();

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // closed
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                int status = 200;
                object answer;
                string[] path = context.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                lock (_indices)
                {
                    if (path.Length == 0)
                    {
                        answer = new Dictionary<string, object>
                        {
                            ["name"] = "stand-in", ["cluster_name"] = "stand-in", ["tagline"] = "You Know, for Search",
                            ["version"] = new Dictionary<string, object> { ["number"] = "7.17.5", ["build_flavor"] = "default" },
                        };
                    }
                    else if (path[path.Length - 1] == "_bulk")
                    {
                        try
                        {
                            answer = Bulk(body, path.Length > 1 ? path[0] : null);
                        }
                        catch (Exception e)
                        {
                            status = 400;
                            answer = Error("parse_exception", "Malformed action/metadata line: " + e.Message, 400);
                        }
                    }
                    else if (path.Length == 2 && path[1] == "_search" && _indices.ContainsKey(path[0]))
                    {
                        answer = Search(path[0]);
                    }
                    else
                    {
                        status = path.Length == 2 && path[1] == "_search" ? 404 : 400;
                        answer = Error(status == 404 ? "index_not_found_exception" : "illegal_argument_exception",
                            status == 404 ? "no such index [" + path[0] + "]" : "unknown request [" + context.Request.Url.AbsolutePath + "]", status);
                    }
                }
                byte[] bytes = Encoding.UTF8.GetBytes(_json.Serialize(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=UTF-8";
                context.Response.Headers["X-Elastic-Product"] = "Elasticsearch";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        // Newline-delimited pairs of an action line and its document; each document is stored in its index.
        private object Bulk(string body, string pathIndex)
        {
            BulkRequests++;
            var items = new List<object>();
            string[] lines = body.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // Lines are always read as action and document pairs; a real server takes a delete
            // action with no document line after it, but here the next action line would be read
            // as its document.
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                var action = (Dictionary<string, object>)_json.DeserializeObject(lines[i]);
                string operation = action.Keys.First();
                var meta = (Dictionary<string, object>)action[operation];
                string index = meta.TryGetValue("_index", out object named) ? (string)named : pathIndex;
                string id = meta.TryGetValue("_id", out object givenId) && givenId != null ? givenId.ToString() : Guid.NewGuid().ToString("N");
                object document;
                try
                {
                    document = _json.DeserializeObject(lines[i + 1]);
                }
                catch (ArgumentException)
                {
                    document = null;
                }
                var item = new Dictionary<string, object> { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id };
                if (string.IsNullOrEmpty(index) || index != index.ToLowerInvariant() || index.IndexOfAny(InvalidIndexChars) >= 0 || "-_+".IndexOf(index[0]) >= 0)
                {
                    item["status"] = 400;
                    item["error"] = Cause("invalid_index_name_exception", "Invalid index name [" + index + "], must be lowercase and must not contain the following characters [\\, /, *, ?, \", <, >, |, ' ', ',', #]");
                }
                else if (!(document is Dictionary<string, object>))
                {
                    item["status"] = 400;
                    item["error"] = Cause("mapper_parsing_exception", "failed to parse");
                }
                else
                {
                    if (!_indices.TryGetValue(index, out var documents))
                    {
                        _indices[index] = documents = new List<KeyValuePair<string, object>>();
                    }
                    // A document whose _id already exists is added as another entry; a real server
                    // replaces it and answers "updated" with a higher _version.
                    documents.Add(new KeyValuePair<string, object>(id, document));
                    item["_version"] = 1;
                    item["result"] = "created";
                    item["_shards"] = new Dictionary<string, object> { ["total"] = 1, ["successful"] = 1, ["failed"] = 0 };
                    item["_seq_no"] = _seqNo++;
                    item["_primary_term"] = 1;
                    item["status"] = 201;
                }
                items.Add(new Dictionary<string, object> { [operation] = item });
            }
            bool errors = items.Any(x => ((Dictionary<string, object>)((Dictionary<string, object>)x).Values.First()).ContainsKey("error"));
            return new Dictionary<string, object> { ["took"] = 1, ["errors"] = errors, ["items"] = items };
        }

        private object Search(string index)
        {
            // The request body is ignored and every stored document comes back; a real server
            // applies the query and by default returns at most 10 hits.
            var hits = _indices[index].Select(d => new Dictionary<string, object>
            {
                ["_index"] = index, ["_type"] = "_doc", ["_id"] = d.Key, ["_score"] = 1.0, ["_source"] = d.Value,
            }).ToList();
            return new Dictionary<string, object>
            {
                ["took"] = 1, ["timed_out"] = false,
                ["_shards"] = new Dictionary<string, object> { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 },
                ["hits"] = new Dictionary<string, object>
                {
                    ["total"] = new Dictionary<string, object> { ["value"] = hits.Count, ["relation"] = "eq" },
                    ["max_score"] = 1.0, ["hits"] = hits,
                },
            };
        }

        private static Dictionary<string, object> Cause(string type, string reason)
        {
            return new Dictionary<string, object> { ["type"] = type, ["reason"] = reason };
        }

        private static object Error(string type, string reason, int status)
        {
            var error = Cause(type, reason);
            error["root_cause"] = new[] { Cause(type, reason) };
            return new Dictionary<string, object> { ["error"] = error, ["status"] = status };
        }
    }
}
