// Stands in for the social sign-in graph API (graph.facebook.com): with any access token the signed-in
// user is one test user; it answers <version>/me, <version>/me/friends and <uid>/picture (a blank PNG).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace StandIn
{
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
		static byte[] blankPicture;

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
				return BlankPicture();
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

		// A 1x1 white PNG, built once: signature, IHDR, IDAT, IEND
		static byte[] BlankPicture()
		{
			if (blankPicture != null) {
				return blankPicture;
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			// width 1, height 1, 8 bits, RGBA, deflate, no filter, no interlace
			WriteChunk(png, "IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 });
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
				// filter byte, then one pixel
				zlib.Write(new byte[] { 0, 255, 255, 255, 255 });
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			blankPicture = png.ToArray();
			return blankPicture;
		}

		static void WriteChunk(MemoryStream inpng, string intype, byte[] indata)
		{
			byte[] typeAndData = new byte[4 + indata.Length];
			for (int index = 0; index < 4; index++) {
				typeAndData[index] = (byte)intype[index];
			}
			indata.CopyTo(typeAndData, 4);
			WriteBigEndian(inpng, (uint)indata.Length);
			inpng.Write(typeAndData);
			WriteBigEndian(inpng, Crc32(typeAndData));
		}

		static void WriteBigEndian(MemoryStream instream, uint invalue)
		{
			instream.WriteByte((byte)(invalue >> 24));
			instream.WriteByte((byte)(invalue >> 16));
			instream.WriteByte((byte)(invalue >> 8));
			instream.WriteByte((byte)invalue);
		}

		static uint Crc32(byte[] inbytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in inbytes) {
				crc ^= b;
				for (int bit = 0; bit < 8; bit++) {
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}
}
