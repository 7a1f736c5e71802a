// Stands in for the third-party MiniJSON file the game calls: jsonDecode gives Hashtable for objects,
// ArrayList for arrays, string, double, bool or null, and null for text that is not JSON. The parsing
// itself is System.Text.Json's.
using System.Collections;
using System.Text.Json;

public static class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var table = new Hashtable();
                foreach (var p in e.EnumerateObject()) table[p.Name] = Convert(p.Value);
                return table;
            case JsonValueKind.Array:
                var list = new ArrayList();
                foreach (var item in e.EnumerateArray()) list.Add(Convert(item));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
