// Stand-in for the JSON library: a JSON value (null, boolean, number, string, object or array).
using System;
using System.Globalization;
using LightJson.Serialization;

namespace LightJson
{
    public readonly struct JsonValue
    {
        // null, bool, double, string, JsonObject or JsonArray.
        private readonly object value;

        public static readonly JsonValue Null = default;

        private JsonValue(object value)
        {
            this.value = value;
        }

        public bool IsNull => value == null;
        public bool IsBoolean => value is bool;
        public bool IsNumber => value is double;
        public bool IsString => value is string;
        public bool IsJsonObject => value is JsonObject;
        public bool IsJsonArray => value is JsonArray;

        public bool AsBoolean => value switch
        {
            bool flag => flag,
            double number => number != 0,
            string text => text.Length > 0,
            _ => value != null
        };

        // A fractional number is truncated.
        public int AsInteger => (int)Math.Clamp(AsNumber, int.MinValue, int.MaxValue);

        public double AsNumber => value switch
        {
            double number => number,
            bool flag => flag ? 1 : 0,
            string text when double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed) => parsed,
            _ => 0
        };

        public string AsString => value switch
        {
            bool flag => flag ? "true" : "false",
            double number => number.ToString("R", CultureInfo.InvariantCulture),
            _ => value as string
        };

        public JsonObject AsJsonObject => value as JsonObject;
        public JsonArray AsJsonArray => value as JsonArray;

        public JsonValue this[string key]
        {
            // A value that is not an object gives a NullReferenceException here, where LightJson
            // throws InvalidOperationException.
            get => AsJsonObject[key];
            set => AsJsonObject[key] = value;
        }

        public static implicit operator JsonValue(bool value) => new JsonValue(value);
        public static implicit operator JsonValue(double value) => new JsonValue(value);
        public static implicit operator JsonValue(string value) => new JsonValue(value);
        public static implicit operator JsonValue(JsonObject value) => new JsonValue(value);
        public static implicit operator JsonValue(JsonArray value) => new JsonValue(value);

        public static explicit operator int(JsonValue value) => value.AsInteger;
        public static explicit operator double(JsonValue value) => value.AsNumber;
        public static explicit operator string(JsonValue value) => value.AsString;
        public static explicit operator JsonObject(JsonValue value) => value.AsJsonObject;
        public static explicit operator JsonArray(JsonValue value) => value.AsJsonArray;

        public static JsonValue Parse(string text) => JsonReader.Parse(text);

        public override string ToString() => JsonWriter.Serialize(this, false);
    }
}
