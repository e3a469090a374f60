// Stand-in for the engine's PlayerPrefs (kept in a JSON file), WWW/WWWForm (answered by the in-process server
// stand-ins by host name) and WaitForSeconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using StandIn;

// AppDirector imports this namespace and uses nothing from it; a type is needed for the namespace to exist.
namespace UnityEngine.Networking
{
	internal static class Namespace
	{
	}
}

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string path;

		// The file named by PLAYERPREFS_PATH, else playerprefs.json in the working folder.
		internal static void Use(string inpath)
		{
			path = inpath ?? Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
		}

		static Dictionary<string, JsonElement> Values { get { if (values == null) Use(null); return values; } }

		public static int GetInt(string key) { return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0; }
		public static string GetString(string key) { return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : string.Empty; }
		public static void SetInt(string key, int value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetString(string key, string value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void Save() { string json = JsonSerializer.Serialize(Values); File.WriteAllText(path, json); }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float inseconds) { seconds = inseconds; }
	}

	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) { fields[fieldName] = value; }
		public void AddField(string fieldName, int value) { fields[fieldName] = value.ToString(); }
	}

	// A request answered by StandIn.Servers; it is done one frame after it was made.
	public class WWW
	{
		readonly int doneFrame;
		readonly byte[] body;

		public WWW(string inurl) : this(inurl, null) { }

		public WWW(string inurl, WWWForm form)
		{
			body = Servers.Answer(inurl, form?.fields);
			doneFrame = Runtime.frame + 1;
			Driver.Requests.Add(inurl + (form == null ? string.Empty : " " + JsonSerializer.Serialize(form.fields)));
		}

		public bool isDone { get { return Runtime.frame >= doneFrame; } }
		public string error { get { return isDone && body == null ? "Cannot resolve destination host" : null; } }
		public string text { get { return isDone && body != null ? Encoding.UTF8.GetString(body) : string.Empty; } }
		public byte[] bytes { get { return isDone ? body : null; } }

		// The size from the PNG header; a body that is not a PNG gives the 8x8 question-mark texture.
		public Texture2D texture
		{
			get {
				byte[] b = bytes;
				if (b == null || b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return new Texture2D(8, 8);
				return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
			}
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
