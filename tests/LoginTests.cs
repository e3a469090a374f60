using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Login and ranking, the online level file, and the rules they rest on.
public class LoginTests : GameTest
{
	static string Board()
	{
		string screen = Driver.Screen();
		// If RankingScene is not on screen, IndexOf gives -1 and Substring throws, which fails the
		// test.
		return string.Join("|", screen.Substring(screen.IndexOf("RankingScene")).Split('\n').Select(l => l.Trim()));
	}

	[Fact]
	public void LoginThenTheRankingOfThePlayerAndFriendsByScore()
	{
		Boot(() => WordGameServer.Scores["100003"] = 50);
		// Driver.Tap does not settle, so the Connecting text can be seen before the login answers.
		Assert.True(Driver.Tap("RankingButton"));
		Assert.Contains("loadingText: Connecting...", Driver.Screen());
		Driver.Settle();
		Assert.Contains("[PlayButton]", Driver.Screen());
		Assert.Equal("100001", Player.facebookUid);

		Tap("RankingButton");
		// Rows go by score, highest first: Kim Lee at 50 (set above), Sam Rivers at 42, Pat Moreno
		// at 5, and the new player's record at 0.
		Assert.Contains("rankText: 1|nameText: Kim Lee|scoreText: 50", Board());
		Assert.Contains("rankText: 2|nameText: Sam Rivers|scoreText: 42", Board());
		Assert.Contains("rankText: 3|nameText: Pat Moreno|scoreText: 5", Board());
		Assert.Contains("rankText: 4|nameText: Alex Tester|scoreText: 0", Board());
		// There is one picture request per ranked row, and each carries an rnd parameter.
		Assert.Equal(4, Driver.Requests.Count(r => r.Contains("/picture?") && r.Contains("rnd=")));

		Tap("inviteButton");
		Assert.Equal("https://www.facebook.com/" + GameConfig.FanPageId + "/", Driver.OpenedUrls.Last());
		Assert.Contains("[PlayButton]", Tap("closeButton"));
	}

	[Fact]
	public void AFailedLoginShowsTheLoginButtonWhichTriesAgain()
	{
		// The offline score host answers null, as a dead network would, so the login fails and the
		// uid stays empty.
		Boot(() => Servers.Offline.Add(WordGameServer.Host));
		string screen = Tap("RankingButton");
		Assert.Contains("loadingText: Connecting...", screen);
		Assert.Contains("[loginButton]", screen);
		Assert.Equal(string.Empty, Player.facebookUid);

		Servers.Offline.Clear();
		Assert.Contains("[PlayButton]", Tap("loginButton"));
		Assert.Equal("100001", Player.facebookUid);
	}

	[Fact]
	public void TheLoginReplyFillsThePlayerAndFriendsScoresAreAskedForEveryFriend()
	{
		Boot();
		Restart(("gold", 1000), ("currentArcadeLevel", 6));
		Tap("RankingButton");
		// The saved gold is 1000 but the request sends osg 950, and the new record is made with
		// that 950.
		Assert.Contains(Driver.Requests, r => r.StartsWith("https://wordgame-server.example/login_facebook_wordgame") && r.Contains("\"osg\":\"950\""));
		// The server made the record from the gold sent; its values replace the player's.
		Assert.Equal(950, Player.gold);
		// The record's defaults replace the saved level 6 with 1, and as the first record since
		// Reset its id is 1.
		Assert.Equal(1, Player.currentArcadeLevel);
		Assert.Equal(1, Player.playerId);
		Assert.Contains(Driver.Requests, r => r.StartsWith("https://wordgame-server.example/get_friends_scores_wordgame") && r.Contains("\"fuids\":\"[100002,100003,100004]\""));
		// 42 is the default score of uid 100002, the first in the friend list.
		Assert.Equal(42, Player.GetFriendScoreAtIndex(0));
	}

	[Fact]
	public void TheOnlineLevelFileReplacesTheBundledLevelsBeforeTheMenu()
	{
		Boot(() => GameConfig.NeedOnlineLevelFile = true);
		Assert.Contains(Driver.Requests, r => r.StartsWith("https://levels-cdn.example/g28/levels/levels-2.json"));
		// The version 2 file served from Servers/Data holds 3 levels, and its first answer JAM
		// replaces the bundled BAT.
		Assert.Equal(3, WebLevel.GetSingleton().getNumberOfAvailableLevels());
		Assert.Contains("[PlayButton]", Driver.Screen());
		Tap("PlayButton");
		Assert.Equal("JAM", Answer(1, 0));
		Assert.Contains("[background", Type("JAM"));
		Assert.Equal(1, Player.currentArcadeSubLevel);
	}

	[Fact]
	public void AnUnusableVersionReplyKeepsTheBundledLevels()
	{
		Boot(() => {
			GameConfig.NeedOnlineLevelFile = true;
			GameServer.LevelFileVersions.Clear();
		});
		Assert.DoesNotContain(Driver.Requests, r => r.Contains("levels-cdn.example"));
		Assert.Equal("BAT", Answer(1, 0));
		Assert.Contains("[PlayButton]", Driver.Screen());
	}
}
