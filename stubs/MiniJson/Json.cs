// Stand-in for MiniJSON (namespace MiniJson; library not rebuilt), handing on to System.Text.Json.
// Deserialize gives Dictionary<string,object>, List<object>, long (whole numbers), double (other
// numbers), bool, string or null; it returns null for text that is not JSON.
// Serialize writes IDictionary (keys as strings), IList, string, bool, numbers, enums (as numbers),
// char (as a string) and null; anything else is written as its ToString() string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJson
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true });
                return Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number:
                    string raw = e.GetRawText();
                    if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        private static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case char c: w.WriteStringValue(c.ToString()); return;
                case IDictionary d:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in d)
                    {
                        w.WritePropertyName(System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        Write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    return;
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item);
                    w.WriteEndArray();
                    return;
                // Enums go out as their numbers here. MiniJSON writes an enum as its name in a
                // quoted string, because its type checks treat it as an unknown object.
                case Enum en:
                    WriteWhole(w, en.GetTypeCode(), en);
                    return;
                case float f:
                    // A NaN or infinite float becomes a string here; MiniJSON writes the bare NaN
                    // or Infinity text, which strict JSON parsers reject.
                    if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
                    return;
                case double db:
                    if (double.IsFinite(db)) w.WriteNumberValue(db); else w.WriteStringValue(db.ToString(CultureInfo.InvariantCulture));
                    return;
                case decimal m: w.WriteNumberValue(m); return;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    WriteWhole(w, System.Convert.GetTypeCode(value), value);
                    return;
                case IFormattable fm: w.WriteStringValue(fm.ToString(null, CultureInfo.InvariantCulture)); return;
                default: w.WriteStringValue(value.ToString()); return;
            }
        }

        private static void WriteWhole(Utf8JsonWriter w, TypeCode code, object value)
        {
            if (code == TypeCode.UInt64) w.WriteNumberValue(System.Convert.ToUInt64(value));
            else w.WriteNumberValue(System.Convert.ToInt64(value));
        }
    }
}
