using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RennoNo
{
    enum JObjectKind
    {
        Object,
        Array,
        String,
        Number,
        Boolean,
        Null
    }

    /// <summary>
    /// One JSON value, read by Json through its Kind and the matching value property.
    /// </summary>
    sealed class JObject
    {
        /// <summary>
        /// Only the value property matching Kind is set; the others keep null, 0 or false.
        /// </summary>
        public JObjectKind Kind { get; private set; }
        public Dictionary<string, JObject> ObjectValue { get; private set; }
        public List<JObject> ArrayValue { get; private set; }
        public string StringValue { get; private set; }
        public double DoubleValue { get; private set; }
        public bool BooleanValue { get; private set; }

        internal static JObject From(JToken token)
        {
            var result = new JObject();
            switch (token.Type)
            {
                case JTokenType.Object:
                    result.Kind = JObjectKind.Object;
                    result.ObjectValue = new Dictionary<string, JObject>();
                    foreach (JProperty property in token.Children<JProperty>())
                        result.ObjectValue[property.Name] = From(property.Value);
                    break;
                case JTokenType.Array:
                    result.Kind = JObjectKind.Array;
                    result.ArrayValue = new List<JObject>();
                    foreach (JToken item in token.Children())
                        result.ArrayValue.Add(From(item));
                    break;
                case JTokenType.String:
                    result.Kind = JObjectKind.String;
                    result.StringValue = token.Value<string>();
                    break;
                // Integers become doubles as well, so past 2^53 they are rounded: 9007199254740993
                // reads as 9007199254740992.
                case JTokenType.Integer:
                case JTokenType.Float:
                    result.Kind = JObjectKind.Number;
                    result.DoubleValue = token.Value<double>();
                    break;
                case JTokenType.Boolean:
                    result.Kind = JObjectKind.Boolean;
                    result.BooleanValue = token.Value<bool>();
                    break;
                // JSON null, and any other token type, comes out as Null with no value set.
                default:
                    result.Kind = JObjectKind.Null;
                    break;
            }
            return result;
        }
    }

    static class JSONDecoder
    {
        /// <summary>
        /// Date strings stay strings. Text that is not JSON gives null.
        /// </summary>
        public static JObject Decode(string json)
        {
            try
            {
                // DateParseHandling.None keeps date-like text a String instead of turning it into
                // a date token.
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return JObject.From(JToken.ReadFrom(reader));
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }
    }

    static class JSONEncoder
    {
        public static string Encode(object obj)
        {
            // Default Json.NET settings: null members are written out as null.
            return JsonConvert.SerializeObject(obj);
        }
    }
}
