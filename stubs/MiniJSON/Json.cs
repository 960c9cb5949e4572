// Replacement for the MiniJSON file that LevelEditor uses: Json.Serialize only, handing on to
// System.Text.Json.
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Hashtables, lists, strings and numbers to JSON text.</summary>
        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj); }
    }
}
