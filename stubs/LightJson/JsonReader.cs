// Stand-in for the JSON library: reading and writing JSON text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LightJson.Serialization
{
    public sealed class JsonReader
    {
        private readonly string text;
        private int position;

        private JsonReader(string text)
        {
            this.text = text;
        }

        public static JsonValue Parse(string text)
        {
            JsonReader reader = new JsonReader(text);
            JsonValue value = reader.ReadValue();
            return reader.Next() == '\0' ? value : throw reader.Error();
        }

        private JsonValue ReadValue()
        {
            char c = Next();
            if (c == '{' || c == '[')
            {
                return ReadContainer(c == '{');
            }

            if (c == '"')
            {
                return ReadString();
            }

            foreach ((string word, JsonValue value) in new[] { ("true", (JsonValue)true), ("false", false), ("null", JsonValue.Null) })
            {
                if (string.CompareOrdinal(text, position, word, 0, word.Length) == 0)
                {
                    position += word.Length;
                    return value;
                }
            }

            int start = position;
            while (position < text.Length && "+-0123456789.eE".IndexOf(text[position]) >= 0)
            {
                position++;
            }

            return double.TryParse(text.AsSpan(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                ? number : throw Error();
        }

        private JsonValue ReadContainer(bool isObject)
        {
            JsonObject obj = new JsonObject();
            JsonArray array = new JsonArray();
            position++;
            char next = Next();
            if (next == (isObject ? '}' : ']'))
            {
                position++;
                return isObject ? obj : array;
            }

            do
            {
                if (isObject)
                {
                    string key = Next() == '"' ? ReadString() : throw Error();
                    position = Next() == ':' ? position + 1 : throw Error();
                    obj[key] = ReadValue();
                }
                else
                {
                    array.Add(ReadValue());
                }

                next = Next();
                position++;
            }
            while (next == ',');

            return next == (isObject ? '}' : ']') ? isObject ? obj : array : throw Error();
        }

        private string ReadString()
        {
            StringBuilder builder = new StringBuilder();
            for (position++; position < text.Length; position++)
            {
                char c = text[position];
                if (c == '"')
                {
                    position++;
                    return builder.ToString();
                }

                if (c == '\\' && ++position < text.Length)
                {
                    c = text[position];
                    if ("bfnrt".Contains(c))
                    {
                        c = "\b\f\n\r\t"["bfnrt".IndexOf(c)];
                    }
                    else if (c == 'u')
                    {
                        c = (char)int.Parse(text.AsSpan(position + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        position += 4;
                    }
                }

                builder.Append(c);
            }

            throw Error();
        }

        // Skips whitespace; '\0' at the end.
        private char Next()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }

            return position < text.Length ? text[position] : '\0';
        }

        /// <summary>
        /// Malformed text throws FormatException in this stub, where LightJson throws its own
        /// JsonParseException.
        /// </summary>
        private FormatException Error() => new FormatException("Invalid JSON at position " + position.ToString(CultureInfo.InvariantCulture));
    }

    internal static class JsonWriter
    {
        public static string Serialize(JsonValue value, bool pretty)
        {
            StringBuilder builder = new StringBuilder();
            Write(builder, value, pretty ? "\n" : null);
            return builder.ToString();
        }

        // indent is null for compact output, else a newline and the current indentation.
        private static void Write(StringBuilder builder, JsonValue value, string indent)
        {
            if (value.IsJsonObject || value.IsJsonArray)
            {
                IEnumerable<KeyValuePair<string, JsonValue>> items = value.AsJsonObject ??
                    value.AsJsonArray.Select(item => new KeyValuePair<string, JsonValue>(null, item));
                string inner = indent == null ? null : indent + "  ";
                string separator = "";
                builder.Append(value.IsJsonObject ? '{' : '[');
                foreach (KeyValuePair<string, JsonValue> item in items)
                {
                    builder.Append(separator).Append(inner);
                    if (item.Key != null)
                    {
                        WriteString(builder, item.Key);
                        builder.Append(inner == null ? ":" : ": ");
                    }

                    Write(builder, item.Value, inner);
                    separator = ",";
                }

                builder.Append(separator == "" ? null : indent).Append(value.IsJsonObject ? '}' : ']');
            }
            else if (value.IsString)
            {
                WriteString(builder, value.AsString);
            }
            else
            {
                builder.Append(value.IsNull || value.IsNumber && !double.IsFinite(value.AsNumber) ? "null" : value.AsString);
            }
        }

        private static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                int escape = "\"\\\b\f\n\r\t".IndexOf(c);
                if (escape >= 0)
                {
                    builder.Append('\\').Append("\"\\bfnrt"[escape]);
                }
                else
                {
                    builder.Append(c < ' ' ? "\\u" + ((int)c).ToString("x4", CultureInfo.InvariantCulture) : c.ToString());
                }
            }

            builder.Append('"');
        }
    }
}
