// Stand-in for the SimpleJSON library (Bunny83's JSON reader for Unity): JSON.Parse and the node tree
// the game's level and locale readers walk. System.Text.Json does the parsing; this only keeps
// SimpleJSON's shape: string values for every leaf, and its null rule, where indexing a missing key
// or index gives a node that compares equal to null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON {

	public static class JSON {
		/// <summary>Parses a JSON text; malformed text throws System.Text.Json's JsonException.</summary>
		public static JSONNode Parse(string json) {
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				return JSONNode.From(doc.RootElement);
		}
	}

	public abstract class JSONNode {
		/// <summary>The text of a string, number or boolean ("12", "1.5", "true"); "" for objects and arrays.</summary>
		public virtual string Value => "";
		public virtual int Count => 0;
		public virtual JSONNode this[string key] => new JSONMissing();
		public virtual JSONNode this[int index] => new JSONMissing();
		public virtual bool Has(string key) => false;

		public int AsInt {
			get {
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
			}
		}
		/// <summary>This node as an object, or null when it is something else (or missing).</summary>
		public JSONClass AsObject => this as JSONClass;
		/// <summary>This node as an array, or null when it is something else (or missing).</summary>
		public JSONArray AsArray => this as JSONArray;

		public override string ToString() => Value;

		/// <summary>A missing node and a JSON null give null; anything else its Value.</summary>
		public static implicit operator string(JSONNode n) => n == null ? null : n.Value;

		static bool IsNull(object o) => o is null || o is JSONMissing || o is JSONNull;
		public static bool operator ==(JSONNode a, object b) => IsNull(a) && IsNull(b) || ReferenceEquals(a, b);
		public static bool operator !=(JSONNode a, object b) => !(a == b);
		public override bool Equals(object o) => this == o;
		public override int GetHashCode() => base.GetHashCode();

		internal static JSONNode From(JsonElement e) {
			switch (e.ValueKind) {
				case JsonValueKind.Object: {
					var c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) c.items[p.Name] = From(p.Value);
					return c;
				}
				case JsonValueKind.Array: {
					var a = new JSONArray();
					foreach (JsonElement x in e.EnumerateArray()) a.items.Add(From(x));
					return a;
				}
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Null: return new JSONNull();
				default: return new JSONData(e.GetRawText());	// numbers and true/false keep their text
			}
		}
	}

	/// <summary>A JSON object; a later duplicate key replaces the earlier one.</summary>
	public class JSONClass : JSONNode {
		internal readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();
		public override int Count => items.Count;
		public override JSONNode this[string key] => key != null && items.TryGetValue(key, out JSONNode n) ? n : new JSONMissing();
		public override bool Has(string key) => key != null && items.ContainsKey(key);
		/// <summary>The keys in document order.</summary>
		public IEnumerable<string> Keys => items.Keys.ToArray();
	}

	public class JSONArray : JSONNode {
		internal readonly List<JSONNode> items = new List<JSONNode>();
		public override int Count => items.Count;
		public override JSONNode this[int index] => index >= 0 && index < items.Count ? items[index] : new JSONMissing();
	}

	/// <summary>A string, number or boolean, kept as text.</summary>
	sealed class JSONData : JSONNode {
		readonly string value;
		internal JSONData(string value) { this.value = value ?? ""; }
		public override string Value => value;
	}

	/// <summary>A JSON null literal: it compares equal to null, and its Value is "null".</summary>
	sealed class JSONNull : JSONNode {
		public override string Value => "null";
	}

	/// <summary>What indexing a missing key or index gives: equal to null, Value "", and indexing it again gives another.</summary>
	sealed class JSONMissing : JSONNode { }
}
