// Stand-in for the SocketIO Unity client (SocketIOComponent, SocketIOEvent) and its JSONObject, as src/WidgetGuilds.cs uses them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data)
        {
            this.name = name;
            this.data = data;
        }
    }

    /// <summary>
    /// A small client of the game server stand-in's room events, over plain HTTP: Connect opens a
    /// session (a fresh sid), Emit posts the event to {url}/emit?sid=.., and while connected Update
    /// posts to {url}/poll?sid=.. every half second (unscaled time) and hands the queued events to
    /// Deliver; "connected" comes after the first answered poll. The handlers registered with On
    /// get the events on the main thread (in Update), as with the real client. An unreachable
    /// server gives no events and no exceptions.
    /// </summary>
    public class SocketIOComponent : MonoBehaviour
    {
        /// <summary>The room events' address on the game server (the scene sets it).</summary>
        public string url = "http://127.0.0.1:80/socket";
        const float PollInterval = 0.5f;

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly Queue<SocketIOEvent> received = new Queue<SocketIOEvent>();
        bool connected, opened;
        string sid;
        float nextPoll;

        public void Connect()
        {
            Close();
            sid = Guid.NewGuid().ToString("N");
            connected = true;
            nextPoll = Time.unscaledTime;
        }

        public void Close()
        {
            connected = opened = false;
            sid = null;
            lock (received) received.Clear();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out var list))
                handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Emit(string ev, JSONObject data)
        {
            if (connected)
                Send("emit", "{\"ev\":" + JsonConvert.ToString(ev) + ",\"data\":" + (data?.ToString() ?? "null") + "}");
        }

        /// <summary>Posts to {url}/{what}?sid=..; the answer, or null when the server can't be reached or refuses.</summary>
        string Send(string what, string body)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url + "/" + what + "?sid=" + sid);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = 2000;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (Exception) { return null; }
        }

        void Poll()
        {
            nextPoll = Time.unscaledTime + PollInterval;
            string answer = Send("poll", "");
            if (answer == null)
                return;
            if (!opened)
            {
                opened = true;
                Deliver("connected", new JSONObject("{}"));
            }
            try
            {
                foreach (var e in JArray.Parse(answer))
                    Deliver((string)e["ev"], new JSONObject(e["data"].ToString(Formatting.None)));
            }
            catch (Exception) { }
        }

        /// <summary>An event from the server; any thread may call it.</summary>
        public void Deliver(string ev, JSONObject data)
        {
            lock (received) received.Enqueue(new SocketIOEvent(ev, data));
        }

        void Update()
        {
            if (connected && Time.unscaledTime >= nextPoll)
                Poll();
            while (connected)
            {
                SocketIOEvent e;
                lock (received)
                {
                    if (received.Count == 0) return;
                    e = received.Dequeue();
                }
                if (handlers.TryGetValue(e.name, out var list))
                    foreach (var handler in list.ToArray())
                        handler(e);
            }
        }
    }
}

/// <summary>A JSON value; ToString gives it as compact JSON (a string keeps its quotes).</summary>
public class JSONObject
{
    readonly JToken token;

    JSONObject(JToken token) { this.token = token; }

    public JSONObject(string json)
    {
        using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            token = JToken.ReadFrom(reader);
    }

    public JSONObject(Dictionary<string, string> dic)
    {
        var obj = new JObject();
        foreach (var kv in dic)
            obj[kv.Key] = kv.Value;
        token = obj;
    }

    /// <summary>The field of an object; null when absent.</summary>
    public JSONObject this[string key]
    {
        get
        {
            JToken value = (token as JObject)?[key];
            return value == null ? null : new JSONObject(value);
        }
    }

    public override string ToString() { return token.ToString(Formatting.None); }
}
