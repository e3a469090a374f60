// Stands in for the social sign-in graph API (graph.facebook.com): with any access token the signed-in
// user is one test user; it answers <version>/me, <version>/me/friends and <uid>/picture (a blank PNG).
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace StandIn
{
	/// <summary>
	/// Answers graph requests from fixed in-memory users. Any non-empty access_token is taken as a
	/// sign-in of Me, unlike the real graph API, which checks the token. Every uid's picture except
	/// me/picture gives the same blank image, with or without a version prefix.
	/// </summary>
	public static class GraphServer
	{
		public const string Host = "graph.facebook.com";

		public class User
		{
			public string Id;
			public string Name;

			public User(string inid, string inname)
			{
				Id = inid;
				Name = inname;
			}
		}

		// Test hooks: the signed-in user and their friends
		public static User Me;
		public static List<User> Friends;

		static readonly Regex version = new Regex(@"^v\d+\.\d+$");

		static GraphServer()
		{
			Reset();
		}

		public static void Reset()
		{
			Me = new User("100001", "Alex Tester");
			Friends = new List<User> {
				new User("100002", "Sam Rivers"),
				new User("100003", "Kim Lee"),
				new User("100004", "Pat Moreno")
			};
		}

		internal static byte[] Answer(string inpath, Dictionary<string, string> inquery)
		{
			string[] parts = inpath.Trim('/').Split('/');
			int first = parts.Length > 0 && version.IsMatch(parts[0]) ? 1 : 0;
			int count = parts.Length - first;

			if (count == 2 && parts[first + 1] == "picture" && parts[first] != "me") {
				return blankPicture;
			}
			if (first == 1 && count >= 1 && parts[1] == "me") {
				string token;
				if (!inquery.TryGetValue("access_token", out token) || token == string.Empty) {
					return Reply(new Dictionary<string, object> {
						{ "error", new Dictionary<string, object> { { "message", "An access token is required." }, { "code", 2500 } } }
					});
				}
				if (count == 1) {
					return Reply(new Dictionary<string, object> { { "id", Me.Id }, { "name", Me.Name } });
				}
				if (count == 2 && parts[2] == "friends") {
					List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
					foreach (User friend in Friends) {
						data.Add(new Dictionary<string, object> { { "id", friend.Id }, { "name", friend.Name } });
					}
					return Reply(new Dictionary<string, object> { { "data", data } });
				}
			}
			return Servers.NotFound();
		}

		static byte[] Reply(Dictionary<string, object> inbody)
		{
			return Servers.Text(JsonSerializer.Serialize(inbody));
		}

		// A 1x1 white PNG: signature, IHDR, IDAT, IEND
		static readonly byte[] blankPicture = {
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
			0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0x0F, 0x04, 0x00,
			0x09, 0xFB, 0x03, 0xFD, 0xFB, 0x5E, 0x6B, 0x2B, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
			0xAE, 0x42, 0x60, 0x82,
		};
	}
}
