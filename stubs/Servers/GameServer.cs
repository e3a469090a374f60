// Stands in for the studio's game server (game-server.example): the list of its other games for
// cross-promotion, and the current version of each game's level file.
using System.Collections.Generic;
using System.Text.Json;

namespace StandIn
{
	public static class GameServer
	{
		public const string Host = "game-server.example";

		public class OurGame
		{
			public int Weight;
			public string GooglePlayId;
			public string AmazonId;

			public OurGame(int inweight, string ingooglePlayId, string inamazonId)
			{
				Weight = inweight;
				GooglePlayId = ingooglePlayId;
				AmazonId = inamazonId;
			}
		}

		// Test hooks: the games listed and the level file version per game id
		public static List<OurGame> OurGames;
		public static Dictionary<string, string> LevelFileVersions;

		static GameServer()
		{
			Reset();
		}

		public static void Reset()
		{
			OurGames = new List<OurGame> {
				new OurGame(3, "com.example.wordgame2", "com.example.amazon.wordgame2"),
				new OurGame(2, "com.example.picturequiz", "com.example.amazon.picturequiz"),
				// the running app itself: the game must never promote it
				new OurGame(5, "com.example.thlthw", "com.example.amazon.thlthw")
			};
			LevelFileVersions = new Dictionary<string, string> { { "28", "2" } };
		}

		internal static byte[] Answer(string inpath, IDictionary<string, string> inform, bool inisPost)
		{
			if (inpath == "/get_our_games") {
				List<Dictionary<string, object>> ogs = new List<Dictionary<string, object>>();
				foreach (OurGame game in OurGames) {
					ogs.Add(new Dictionary<string, object> {
						{ "w", game.Weight }, { "id_ggp", game.GooglePlayId }, { "id_amz", game.AmazonId }
					});
				}
				return Reply(new Dictionary<string, object> { { "mt", "gog" }, { "ogs", ogs } });
			}
			if (inpath == "/thlthw_levels_version") {
				string gid;
				string version;
				if (inisPost && inform.TryGetValue("gid", out gid) && LevelFileVersions.TryGetValue(gid, out version)) {
					return Reply(new Dictionary<string, object> { { "mt", "flv" }, { "ver", version } });
				}
				return Reply(new Dictionary<string, object> { { "mt", "err" }, { "msg", "unknown game" } });
			}
			return Servers.NotFound();
		}

		static byte[] Reply(Dictionary<string, object> inbody)
		{
			return Servers.Text(JsonSerializer.Serialize(inbody));
		}
	}
}
