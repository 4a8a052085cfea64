// Stand-in for the game's server: the product and task routes over HTTP on loopback, state kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStub
{
    public class GameServer : IDisposable
    {
        public readonly string Url;
        public readonly HashSet<int> Received = new HashSet<int>();
        private readonly Dictionary<string, JsonObject> _taskStates = new Dictionary<string, JsonObject>();
        private readonly HttpListener _listener = new HttpListener();

        public GameServer(int port)
        {
            this.Url = "http://127.0.0.1:" + port;
            this._listener.Prefixes.Add(this.Url + "/");
            this._listener.Start();
            new Thread(this.Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (this._listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this._listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                JsonNode body = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                JsonObject answer;
                lock (this)
                {
                    answer = this.Answer(context.Request.Url.AbsolutePath.TrimStart('/'), body);
                }
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private JsonObject Answer(string route, JsonNode body)
        {
            switch (route)
            {
                case "v0.1/api/product/product/actions/get_batch_status":
                    JsonArray items = new JsonArray();
                    foreach (JsonNode id in body["app_items"].AsArray())
                    {
                        int received = this.Received.Contains((int)id) ? 1 : 0;
                        items.Add(new JsonObject { ["app_id"] = (int)id, ["app_name"] = "lottery " + id, ["complete_status"] = received, ["have_received"] = received });
                    }
                    return new JsonObject { ["item_count"] = items.Count, ["items"] = items };
                case "v0.1/api/product/product/actions/report_complete":
                    int appId = (int)body["app_id"];
                    return new JsonObject { ["app_id"] = appId, ["lottery_ticket"] = this.Received.Add(appId) ? 1 : 0 };
                case "v0.1/api/task/get_states":
                case "v0.1/api/task/set_state":
                    string role = body["tenant_id"] + "/" + body["app_id"] + "/" + body["role_id"];
                    if (!this._taskStates.TryGetValue(role, out JsonObject states))
                    {
                        this._taskStates[role] = states = new JsonObject();
                    }
                    foreach (JsonNode id in body["node_ids"]?.AsArray() ?? new JsonArray())
                    {
                        states[id.ToString()] = (int)body["state"];
                    }
                    return new JsonObject { ["states"] = states.DeepClone() };
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            this._listener.Close();
        }
    }
}
