using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

/// <summary>
/// Levels written for a test in the tile-map JSON that Level.parse reads. A board is eight rows of
/// eight characters: gems '1'..'7' (gem1..gem7), 'k' key, 's' stopwatch, ' ' none; tiles 'o' to clear, '.' cleared,
/// 'E' empty, 'K' keyed lock.
/// </summary>
static class TestLevels {
	static readonly Dictionary<char, string> names = new Dictionary<char, string> {
		['o'] = "", ['.'] = "tileDim", ['E'] = "tileEmpty", ['K'] = "tileKeyedLock", ['k'] = "key", [' '] = "",
		['s'] = "stopwatch", ['1'] = "gem1", ['2'] = "gem2", ['3'] = "gem3", ['4'] = "gem4", ['5'] = "gem5", ['6'] = "gem6", ['7'] = "gem7",
	};

	public static string Json(string[] gems, string[] tiles, object properties) {
		string[] all = names.Values.Where(n => n != "").Distinct().ToArray();
		var tileProperties = new Dictionary<string, object>();
		for (int i = 0; i < all.Length; i++) tileProperties[i.ToString()] = new Dictionary<string, string> { [all[i].StartsWith("tile") ? "tile" : "gem"] = all[i] };
		int Gid(char c) => names[c] == "" ? 0 : System.Array.IndexOf(all, names[c]) + 1;
		var doc = new {
			width = 8, height = 8,
			properties = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(JsonSerializer.Serialize(properties)).ToDictionary(p => p.Key, p => p.Value.ToString()),
			tilesets = new[] { new { firstgid = 1, tileproperties = tileProperties } },
			layers = new[] {
				new { data = tiles.SelectMany(r => r.Select(Gid)).ToArray() },
				new { data = gems.SelectMany(r => r.Select(Gid)).ToArray() },
			},
		};
		return JsonSerializer.Serialize(doc);
	}

	public static readonly string[] AllCleared = Enumerable.Repeat("........", 8).ToArray();
}
