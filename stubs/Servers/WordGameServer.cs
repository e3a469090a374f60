// Stands in for the word game's score server (wordgame-server.example): a player record per signed-in
// user, made at first login from the gold the app sends (osg), and friends' scores. Kept in memory.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace StandIn
{
	public static class WordGameServer
	{
		public const string Host = "wordgame-server.example";

		class Record
		{
			public int Id;
			public string FacebookUid;
			public string Secret;
			public int Gold;
			public int ArcadeLevel = 1;
			public int ArcadeSubLevel;
			public int ArcadeBombCount;
			public int ArcadeRevealCount;
			public int RandomLevel = -1;
			public int RandomSubLevel;
			public int RandomBombCount;
			public int RandomRevealCount;
			public int RateMode = 1;
			public int Score;
		}

		// Test hook: scores of players known to the server other than the signed-in one, by uid
		public static Dictionary<string, int> Scores;

		static Dictionary<string, Record> records;
		static int lastPlayerId;

		static WordGameServer()
		{
			Reset();
		}

		public static void Reset()
		{
			Scores = new Dictionary<string, int> { { "100002", 42 }, { "100003", 17 }, { "100004", 5 } };
			records = new Dictionary<string, Record>();
			lastPlayerId = 0;
		}

		internal static byte[] Answer(string inpath, IDictionary<string, string> inform, bool inisPost)
		{
			if (inpath == "/login_facebook_wordgame") {
				return LogIn(inform, inisPost);
			}
			if (inpath == "/get_friends_scores_wordgame") {
				return FriendsScores(inform, inisPost);
			}
			return Servers.NotFound();
		}

		// The user is the one signed in with the graph stand-in
		static byte[] LogIn(IDictionary<string, string> inform, bool inisPost)
		{
			string gid;
			string osg;
			int startGold;
			if (!inisPost || !inform.TryGetValue("gid", out gid) || !inform.TryGetValue("osg", out osg) || !int.TryParse(osg, out startGold)) {
				return Error();
			}
			string uid = GraphServer.Me.Id;
			Record record;
			if (!records.TryGetValue(gid + "/" + uid, out record)) {
				lastPlayerId++;
				record = new Record { Id = lastPlayerId, FacebookUid = uid, Secret = Guid.NewGuid().ToString("N"), Gold = startGold };
				records[gid + "/" + uid] = record;
			}
			return Reply(new Dictionary<string, object> {
				{ "mt", "lf" }, { "id", record.Id }, { "fbUid", record.FacebookUid }, { "s", record.Secret },
				{ "g", record.Gold },
				{ "cal", record.ArcadeLevel }, { "casl", record.ArcadeSubLevel }, { "cabc", record.ArcadeBombCount }, { "carc", record.ArcadeRevealCount },
				{ "crl", record.RandomLevel }, { "crsl", record.RandomSubLevel }, { "crbc", record.RandomBombCount }, { "crrc", record.RandomRevealCount },
				{ "rm", record.RateMode }, { "score", record.Score }
			});
		}

		// fuids is a JSON array of uids; only the uids the server knows are answered
		static byte[] FriendsScores(IDictionary<string, string> inform, bool inisPost)
		{
			string gid;
			string fuids;
			if (!inisPost || !inform.TryGetValue("gid", out gid) || !inform.TryGetValue("fuids", out fuids)) {
				return Error();
			}
			Dictionary<string, object> scores = new Dictionary<string, object>();
			try {
				using (JsonDocument document = JsonDocument.Parse(fuids)) {
					foreach (JsonElement item in document.RootElement.EnumerateArray()) {
						string uid = item.ValueKind == JsonValueKind.String ? item.GetString() : item.GetRawText();
						Record record;
						int score;
						if (records.TryGetValue(gid + "/" + uid, out record)) {
							scores[uid] = record.Score;
						} else if (Scores.TryGetValue(uid, out score)) {
							scores[uid] = score;
						}
					}
				}
			} catch (Exception exception) when (exception is JsonException || exception is InvalidOperationException) {
				return Error();
			}
			return Reply(new Dictionary<string, object> { { "mt", "gfsswg" }, { "fss", scores } });
		}

		static byte[] Error()
		{
			return Reply(new Dictionary<string, object> { { "mt", "err" } });
		}

		static byte[] Reply(Dictionary<string, object> inbody)
		{
			return Servers.Text(JsonSerializer.Serialize(inbody));
		}
	}
}
