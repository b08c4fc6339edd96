// Stand-in for the SocketIO Unity client (SocketIOComponent, SocketIOEvent) and its JSONObject, as src/WidgetGuilds.cs uses them.
using System;
using System.Collections.Generic;
using System.IO;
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
    /// Keeps the handlers registered with On and, while connected, hands each event given to
    /// Deliver to them on the main thread (in Update), as the real client does. No network yet:
    /// Emit sends nothing.
    /// </summary>
    public class SocketIOComponent : MonoBehaviour
    {
        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        readonly Queue<SocketIOEvent> received = new Queue<SocketIOEvent>();
        bool connected;

        public void Connect() { connected = true; }

        public void Close()
        {
            connected = false;
            lock (received) received.Clear();
        }

        public void On(string ev, Action<SocketIOEvent> callback)
        {
            if (!handlers.TryGetValue(ev, out var list))
                handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        public void Emit(string ev, JSONObject data) { }

        /// <summary>An event from the server; any thread may call it.</summary>
        public void Deliver(string ev, JSONObject data)
        {
            lock (received) received.Enqueue(new SocketIOEvent(ev, data));
        }

        void Update()
        {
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
