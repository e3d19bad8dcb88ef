// Stand-in for the JSON library: a JSON value (null, boolean, number, string, object or array).
using System;
using System.Globalization;
using LightJson.Serialization;

namespace LightJson
{
    public enum JsonValueType
    {
        Null,
        Boolean,
        Number,
        String,
        Object,
        Array
    }

    public readonly struct JsonValue
    {
        private readonly double number;
        private readonly object reference;

        public static readonly JsonValue Null = default;

        private JsonValue(JsonValueType type, double number, object reference)
        {
            Type = type;
            this.number = number;
            this.reference = reference;
        }

        public JsonValueType Type { get; }
        public bool IsNull => Type == JsonValueType.Null;
        public bool IsBoolean => Type == JsonValueType.Boolean;
        public bool IsNumber => Type == JsonValueType.Number;
        public bool IsString => Type == JsonValueType.String;
        public bool IsJsonObject => Type == JsonValueType.Object;
        public bool IsJsonArray => Type == JsonValueType.Array;

        public bool AsBoolean => Type == JsonValueType.String ? ((string)reference).Length > 0 : number != 0 || reference != null;

        /// <summary>A fractional number is truncated.</summary>
        public int AsInteger => (int)Math.Clamp(AsNumber, int.MinValue, int.MaxValue);

        public double AsNumber => Type == JsonValueType.String
            ? double.TryParse((string)reference, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed) ? parsed : 0
            : number;

        public string AsString => Type switch
        {
            JsonValueType.Boolean => number != 0 ? "true" : "false",
            JsonValueType.Number => number.ToString("R", CultureInfo.InvariantCulture),
            _ => reference as string
        };

        public JsonObject AsJsonObject => reference as JsonObject;
        public JsonArray AsJsonArray => reference as JsonArray;

        public JsonValue this[string key]
        {
            get => (reference as JsonObject ?? throw new InvalidOperationException("Not a JsonObject"))[key];
            set => (reference as JsonObject ?? throw new InvalidOperationException("Not a JsonObject"))[key] = value;
        }

        public static implicit operator JsonValue(bool value) => new JsonValue(JsonValueType.Boolean, value ? 1 : 0, null);
        public static implicit operator JsonValue(double value) => new JsonValue(JsonValueType.Number, value, null);
        public static implicit operator JsonValue(string value) => value == null ? Null : new JsonValue(JsonValueType.String, 0, value);
        public static implicit operator JsonValue(JsonObject value) => value == null ? Null : new JsonValue(JsonValueType.Object, 0, value);
        public static implicit operator JsonValue(JsonArray value) => value == null ? Null : new JsonValue(JsonValueType.Array, 0, value);

        public static explicit operator bool(JsonValue value) => value.AsBoolean;
        public static explicit operator int(JsonValue value) => value.AsInteger;
        public static explicit operator double(JsonValue value) => value.AsNumber;
        public static explicit operator string(JsonValue value) => value.AsString;
        public static explicit operator JsonObject(JsonValue value) => value.AsJsonObject;
        public static explicit operator JsonArray(JsonValue value) => value.AsJsonArray;

        public static JsonValue Parse(string text) => JsonReader.Parse(text);

        public override string ToString() => JsonWriter.Serialize(this, false);
        public string ToString(bool pretty) => JsonWriter.Serialize(this, pretty);
    }
}
