// Stands in for the servers the game talks to over the network. WWW hands each request here; the
// in-process server stand-in of that host answers it by path. Unknown or offline hosts give null.
using System;
using System.Collections.Generic;
using System.Text;

namespace StandIn
{
	public static class Servers
	{
		// Test hook: hosts taken offline (their requests fail like a dead network)
		public static readonly HashSet<string> Offline = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		// The reply body, or null when the host is unknown or offline. form is null for GET.
		public static byte[] Answer(string inurl, IDictionary<string, string> inform)
		{
			Uri uri;
			if (inurl == null || !Uri.TryCreate(inurl, UriKind.Absolute, out uri)) {
				return null;
			}
			string host = uri.Host.ToLowerInvariant();
			if (Offline.Contains(host)) {
				return null;
			}
			string path = Uri.UnescapeDataString(uri.AbsolutePath);
			Dictionary<string, string> query = ParseQuery(uri.Query);
			IDictionary<string, string> form = inform ?? new Dictionary<string, string>();
			bool isPost = inform != null;

			switch (host) {
			case GameServer.Host:
				return GameServer.Answer(path, form, isPost);
			case LevelsCdn.Host:
				return LevelsCdn.Answer(path);
			case GraphServer.Host:
				return GraphServer.Answer(path, query);
			case WordGameServer.Host:
				return WordGameServer.Answer(path, form, isPost);
			default:
				return null;
			}
		}

		// Puts every stand-in server back as it starts, and every host online
		public static void Reset()
		{
			Offline.Clear();
			GameServer.Reset();
			GraphServer.Reset();
			WordGameServer.Reset();
		}

		internal static byte[] Text(string intext)
		{
			return Encoding.UTF8.GetBytes(intext);
		}

		// What a client sees for a path the server does not have
		internal static byte[] NotFound()
		{
			return new byte[0];
		}

		static Dictionary<string, string> ParseQuery(string inquery)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			string query = inquery.StartsWith("?") ? inquery.Substring(1) : inquery;
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int equals = pair.IndexOf('=');
				string key = equals < 0 ? pair : pair.Substring(0, equals);
				string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
				result[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
			return result;
		}
	}
}
