/*
 * Builds JSON text in one StringBuilder as callers push objects, key/value pairs or reflected
 * properties into it, and ToString returns the text so far. A single PrependComma flag is shared
 * by every method and by nested ISerializer objects, which receive this serializer in their own
 * Serialize calls. Each opened object resets the flag so that its first member gets no leading
 * comma. RawValue writes values and recurses into lists and nested objects.
 */
using System;
using System.Text;
using System.Collections;
using System.Reflection;

namespace RennoNo
{
    public sealed class JsonSerializer
    {
        private StringBuilder SB = new StringBuilder();
        /// <summary>
        /// True once something has been written at the current level, so the next member is
        /// preceded by a comma.
        /// </summary>
        private bool PrependComma;

        public override string ToString() { return SB.ToString(); }

        public static String KeyVals(params string[] keyvals)
        {
            StringBuilder sb = new StringBuilder("[");
            // Reads the arguments in pairs as key then value. For example,
            // KeyVals("a","1","b","2") gives [{"a":"1"},{"b":"2"}], and no arguments gives [].
            for (int n = keyvals.Length, i = 0; (i + 1) < n; i += 2)
            {
                sb.Append("{\"").Append(keyvals[i]).Append("\":\"");
                sb.Append(keyvals[i + 1]).Append("\"}");
                if ((i + 2) < n) sb.Append(',');
            }
            sb.Append("]");
            return sb.ToString();
        }

        public void Serialize(Object instance)
        {
            // Any object that is not an ISerializer is ignored and writes nothing.
            if (instance is ISerializer)
            {
                if (PrependComma)
                {
                    SB.Append(',');
                }

                SB.Append('{');

                PrependComma = false;

                (instance as ISerializer).Serialize(this);

                SB.Append('}');
            }
        }

        public void SerializeKeyVal(String key, Object value)
        {
            if (PrependComma)
            {
                SB.Append(',');
            }
            else
            {
                // The first key at a level gets no comma. For example, ("a",1) then ("b",true)
                // writes "a":"1","b":true.
                PrependComma = true;
            }

            SB.Append('\"').Append(key).Append("\":");
            RawValue(value);
        }

        public void SerializeProperties(Object instance)
        {
            if (PrependComma)
            {
                SB.Append(',');
            }
            else
            {
                PrependComma = true;
            }

            SB.Append('{');

            PrependComma = false; // NEED TO MANUALLY RESET PREPEND COMMA

            foreach (PropertyInfo property in (instance.GetType()).GetRuntimeProperties())
            {
                SerializeKeyVal(property.Name, property.GetValue(instance, null));
            }

            SB.Append('}');
        }

        private void RawValue(Object value)
        {
            // Strings are checked before IEnumerable because string implements IEnumerable and
            // would otherwise be written as an array of characters.
            if (value is string)
            {
                SB.AppendFormat("\"{0}\"", value);
                return;
            }

            // An ISerializer that is also IEnumerable reaches this branch first and is written as
            // an array.
            if (value is IEnumerable)
            {
                SB.Append('[');

                bool PrependList = false;

                foreach (Object v in (value as IEnumerable))
                {
                    if (PrependList) SB.Append(',');
                    else PrependList = true;

                    RawValue(v);
                }

                SB.Append(']');

                return;
            }

            if (value is Boolean)
            {
                SB.Append((Boolean)value ? "true" : "false");
                return;
            }

            if (value is ISerializer)
            {
                SB.Append('{');

                // Reset so that the nested object's first member starts without a comma.
                PrependComma = false;

                (value as ISerializer).Serialize(this);

                SB.Append('}');

                return;
            }

            if (value == null)
            {
                SB.Append("null");
                return;
            }

            // Numbers and any other type are written as quoted strings.
            SB.AppendFormat("\"{0}\"", value.ToString());
        }
    }
}
