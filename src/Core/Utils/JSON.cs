using System.Collections;
using System.Text.Json;

namespace Core.Utils
{
    /// <summary>
    /// JSON text to and from Hashtable (objects), ArrayList (arrays), string, bool, numbers and
    /// null. An integer decodes to an int where it fits and to a long where it does not; a number
    /// with a fraction or exponent to a double.
    /// </summary>
    public static class JSON
    {
        public static string JsonEncode(object value)
        {
            return JsonSerializer.Serialize(value);
        }

        /// <summary>
        /// Text that is not JSON decodes to null.
        /// </summary>
        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Decode(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Decode(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        table[property.Name] = Decode(property.Value);
                    }
                    return table;

                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Decode(item));
                    }
                    return list;

                case JsonValueKind.String:
                    return element.GetString();

                case JsonValueKind.Number:
                    if (element.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
                    {
                        if (element.TryGetInt32(out int intValue))
                        {
                            return intValue;
                        }
                        if (element.TryGetInt64(out long longValue))
                        {
                            return longValue;
                        }
                    }
                    return element.GetDouble();

                case JsonValueKind.True:
                    return true;

                case JsonValueKind.False:
                    return false;

                default:
                    return null;
            }
        }
    }
}
