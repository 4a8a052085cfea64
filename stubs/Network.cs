// Stand-in for the game's network library (HTTPModule, GameNetClient, Client): messages, JSON helpers and an HTTP client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using GameNetClient;
using LitJson;

namespace HTTPModule
{
    public enum HTTPMethods
    {
        Text
    }

    public abstract class MsgBaseResponse
    {
        public abstract void Serialize(JsonData json);
        public abstract void DeSerialize(JsonData json);
    }

    public abstract class HttpMsgResponse : MsgBaseResponse
    {
        public string route;
        public int HttpCode;
    }

    public abstract class HttpMsgRequest
    {
        public string route;
        public HTTPMethods method;
        public abstract void Serialize(JsonData json);
        public abstract void DeSerialize(JsonData json);
    }

    public static class JsonHelper
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static void WriteBaseType<T>(JsonData json, string key, T value)
        {
            json.node[key] = JsonSerializer.SerializeToNode(value, Options);
        }

        public static void WriteArrayBaseType<T>(JsonData json, string key, List<T> value)
        {
            WriteBaseType(json, key, value);
        }

        public static T ReadBaseType<T>(JsonData json, string key)
        {
            JsonNode value = json.node[key];
            return value == null ? default(T) : value.Deserialize<T>(Options);
        }

        public static List<T> ReadArrayBaseType<T>(JsonData json, string key)
        {
            return ReadBaseType<List<T>>(json, key);
        }

        public static List<T> ReadArrayClass<T>(JsonData json, string key) where T : MsgBaseResponse, new()
        {
            if (json.node[key] is not JsonArray array)
            {
                return null;
            }
            List<T> list = new List<T>();
            foreach (JsonNode node in array)
            {
                T item = new T();
                item.DeSerialize(new JsonData(node));
                list.Add(item);
            }
            return list;
        }
    }
}

namespace GameNetClient
{
    using HTTPModule;

    public interface INDGameClient
    {
        void SendRequest<T>(HttpMsgRequest request, Action<T> callback) where T : HttpMsgResponse, new();
    }

    // POSTs each request to BaseUrl/route; the answers are handed on when the frame loop calls Update
    public class HttpGameClient : INDGameClient
    {
        public string BaseUrl;
        private readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Queue<Action> _answers = new Queue<Action>();

        public HttpGameClient(string baseUrl)
        {
            this.BaseUrl = baseUrl;
        }

        public void SendRequest<T>(HttpMsgRequest request, Action<T> callback) where T : HttpMsgResponse, new()
        {
            T response;
            try
            {
                JsonData json = new JsonData();
                request.Serialize(json);
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, this.BaseUrl + "/" + request.route);
                message.Content = new StringContent(json.ToJson(), Encoding.UTF8, "application/json");
                using HttpResponseMessage answer = this._http.Send(message);
                string body = new StreamReader(answer.Content.ReadAsStream()).ReadToEnd();
                response = new T();
                response.HttpCode = (int)answer.StatusCode;
                if (body.Length > 0)
                {
                    response.DeSerialize(JsonMapper.ToObject(body));
                }
            }
            catch (Exception)
            {
                response = null;
            }
            this._answers.Enqueue(() => callback?.Invoke(response));
        }

        public void Update()
        {
            while (this._answers.Count > 0)
            {
                this._answers.Dequeue()();
            }
        }
    }
}

namespace Client
{
    public class GameClientCacheMgr
    {
        private static readonly GameClientCacheMgr Instance = new GameClientCacheMgr();
        private readonly Dictionary<string, INDGameClient> _clients = new Dictionary<string, INDGameClient>();

        public static GameClientCacheMgr GetInstance()
        {
            return Instance;
        }

        public void AddCacheClient(string name, INDGameClient client)
        {
            this._clients[name] = client;
        }

        public INDGameClient GetCacheClient(string name)
        {
            return this._clients.TryGetValue(name, out INDGameClient client) ? client : null;
        }
    }
}
