// Stand-in for the Boomlagoon.JSON plugin (JSONObject, JSONValue, JSONArray): the members the game
// calls, with parsing and writing handed on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Boomlagoon.JSON
{
    /// <summary>A JSON object; ToString writes it as compact JSON.</summary>
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly JObject _obj;

        public JSONObject() : this(new JObject()) { }

        internal JSONObject(JObject obj) { _obj = obj; }

        /// <summary>Null when the text is not a JSON object.</summary>
        public static JSONObject Parse(string json)
        {
            try { return new JSONObject(JObject.Parse(json)); }
            catch (JsonException) { return null; }
        }

        public bool ContainsKey(string key) => _obj.ContainsKey(key);

        public string GetString(string key) => _obj.Value<string>(key);

        public double GetNumber(string key) => _obj.Value<double?>(key) ?? 0;

        public bool GetBoolean(string key) => _obj.Value<bool?>(key) ?? false;

        public JSONArray GetArray(string key) => _obj[key] is JArray a ? new JSONArray(a) : null;

        public JSONObject GetObject(string key) => _obj[key] is JObject o ? new JSONObject(o) : null;

        public void Add(string key, JSONValue value) { _obj[key] = value.Token; }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            foreach (var p in _obj) yield return new KeyValuePair<string, JSONValue>(p.Key, new JSONValue(p.Value));
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _obj.ToString(Formatting.None);
    }

    /// <summary>One JSON value: a string, a number, a boolean, an object or an array.</summary>
    public class JSONValue
    {
        internal readonly JToken Token;

        public JSONValue(string str) : this(new JValue(str)) { }

        internal JSONValue(JToken token) { Token = token; }

        /// <summary>The value as an object, null when it is not one.</summary>
        public JSONObject Obj => Token is JObject o ? new JSONObject(o) : null;
    }

    /// <summary>A JSON array, enumerated as its values.</summary>
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly JArray _array;

        internal JSONArray(JArray array) { _array = array; }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            foreach (var item in _array) yield return new JSONValue(item);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
