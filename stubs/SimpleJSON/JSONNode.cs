// Stands in for the SimpleJSON library: a parsed JSON value that the game reads by key and index.
// Written from its callers; the syntax itself is checked by System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		// A missing key or index (and a JSON null) gives this node: it compares equal to null
		internal static readonly JSONNode Missing = new JSONNull();

		public virtual JSONNode this[string inkey]
		{
			get { return Missing; }
			set { }
		}

		public virtual JSONNode this[int inindex]
		{
			get { return Missing; }
			set { }
		}

		// The text of a string or number (numbers keep their text), "" for arrays and objects,
		// null for a missing node
		public virtual string Value
		{
			get { return string.Empty; }
			set { }
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		// Returns null when the text is not JSON
		public static JSONNode Parse(string intext)
		{
			if (string.IsNullOrWhiteSpace(intext)) {
				return null;
			}
			try {
				using (JsonDocument document = JsonDocument.Parse(intext)) {
					return FromElement(document.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		static JSONNode FromElement(JsonElement inelement)
		{
			switch (inelement.ValueKind) {
			case JsonValueKind.Object:
				JSONObject theObject = new JSONObject();
				foreach (JsonProperty property in inelement.EnumerateObject()) {
					theObject[property.Name] = FromElement(property.Value);
				}
				return theObject;
			case JsonValueKind.Array:
				JSONArray theArray = new JSONArray();
				foreach (JsonElement item in inelement.EnumerateArray()) {
					theArray.Add(FromElement(item));
				}
				return theArray;
			case JsonValueKind.String:
				return new JSONString(inelement.GetString());
			case JsonValueKind.Null:
				return Missing;
			default:
				// numbers, true and false keep their text
				return new JSONString(inelement.GetRawText());
			}
		}

		static bool IsNull(object innode)
		{
			return innode is null || innode is JSONNull;
		}

		public static implicit operator JSONNode(string invalue)
		{
			return invalue == null ? Missing : new JSONString(invalue);
		}

		public static implicit operator string(JSONNode innode)
		{
			return innode is null ? null : innode.Value;
		}

		// A missing node equals null; a node equals a string of the same text
		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			if (b is string text) {
				return a.Value == text;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object inother)
		{
			return this == inother;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	// A key/value object
	class JSONObject : JSONNode
	{
		Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();
		List<string> keys = new List<string>();

		public override JSONNode this[string inkey]
		{
			get {
				JSONNode item;
				if (inkey != null && items.TryGetValue(inkey, out item)) {
					return item;
				}
				return Missing;
			}
			set {
				if (inkey == null) {
					return;
				}
				if (!items.ContainsKey(inkey)) {
					keys.Add(inkey);
				}
				items[inkey] = value is null ? Missing : value;
			}
		}

		// The value at that place in key order
		public override JSONNode this[int inindex]
		{
			get {
				if (inindex < 0 || inindex >= keys.Count) {
					return Missing;
				}
				return items[keys[inindex]];
			}
			set {
				if (inindex >= 0 && inindex < keys.Count) {
					items[keys[inindex]] = value is null ? Missing : value;
				}
			}
		}
	}

	// A string, number or bool, kept as text
	class JSONString : JSONNode
	{
		string text;

		public JSONString(string intext)
		{
			text = intext;
		}

		public override string Value
		{
			get { return text; }
			set { text = value; }
		}
	}

	// Missing or JSON null
	class JSONNull : JSONNode
	{
		public override string Value
		{
			get { return null; }
			set { }
		}
	}
}
