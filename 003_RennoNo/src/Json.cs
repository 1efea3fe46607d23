/*
 * Wraps the JSON decoder and encoder and adds typed lookups of one key in a parsed object. Each
 * lookup succeeds only when the node is an object, the key is present and the value has the
 * expected kind. Otherwise it returns null for objects and arrays, or the caller's default for
 * strings, numbers and booleans, so callers need no kind checks of their own.
 */
using System;
using System.Collections.Generic;

namespace RennoNo
{
    static class Json
    {
        public static JObject Parse(string jsonString)
        {
            return JSONDecoder.Decode(jsonString);
        }

        public static string ToString(Dictionary<string, object> obj)
        {
            return JSONEncoder.Encode(obj);
        }

        public static JObject Object(JObject obj, string key)
        {
            JObject value;
            // obj itself must not be null, because its Kind is read first; a missing key or a
            // value of the wrong kind is not an error and gives null.
            if (obj.Kind == JObjectKind.Object && obj.ObjectValue.TryGetValue(key, out value) && value.Kind == JObjectKind.Object)
                return value;
            return null;
        }

        public static List<JObject> Array(JObject obj, string key)
        {
            JObject value;
            if (obj.Kind == JObjectKind.Object && obj.ObjectValue.TryGetValue(key, out value) && value.Kind == JObjectKind.Array)
                return value.ArrayValue;
            return null;
        }

        public static string String(JObject obj, string key, string defaultValue = "")
        {
            JObject value;
            // For example, String(o, "price", old) keeps old when the key is absent or holds a
            // number instead of text.
            if (obj.Kind == JObjectKind.Object && obj.ObjectValue.TryGetValue(key, out value) && value.Kind == JObjectKind.String)
                return value.StringValue;
            return defaultValue;
        }

        public static double Number(JObject obj, string key, double defaultValue = 0.0)
        {
            JObject value;
            if (obj.Kind == JObjectKind.Object && obj.ObjectValue.TryGetValue(key, out value) && value.Kind == JObjectKind.Number)
                return value.DoubleValue;
            return defaultValue;             
        }

        public static bool Bool(JObject obj, string key, bool defaultValue = false)
        {
            JObject value;
            if (obj.Kind == JObjectKind.Object && obj.ObjectValue.TryGetValue(key, out value) && value.Kind == JObjectKind.Boolean)
                return value.BooleanValue;
            return defaultValue;
        }
    }
}
