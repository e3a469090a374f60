/*
 * Plays levels by typing words, tapping tiles and pressing keys, then checks screen text, Player
 * fields, saved PlayerPrefs and opened URLs. Lines holding "[background" count free letter tiles,
 * 13 at the start of level 1, and the sub level and reveal counts read as bit masks.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Start, play, random mode, the last level, sharing and the back key, and the rules of play they rest on.
public class PlayTests : GameTest
{
	[Fact]
	public void StartSeedsTheFirstLaunchAndKeepsProgressOverARestart()
	{
		// A first launch shows 800 gold and level 1 and requests the games info address; the
		// restart then shows the seeded 950 gold and level 4.
		string screen = Boot();
		Assert.Contains("[PlayButton]", screen);
		Assert.Contains("goldText: 800", screen);
		Assert.Equal(1, PlayerPrefs.GetInt("currentArcadeLevel"));
		Assert.Contains(Driver.Requests, r => r.StartsWith(GameConfig.OurGamesInfoUrl));

		screen = Restart(("gold", 950), ("currentArcadeLevel", 4));
		Assert.Contains("goldText: 950", screen);
		Assert.Equal(4, Player.currentArcadeLevel);
	}

	[Fact]
	public void ArcadeLevelIsPlayedToTheWinAndContinues()
	{
		Boot();
		string screen = Tap("PlayButton");
		Assert.Contains("levelText: LEVEL 1", screen);
		Assert.Contains("tutorialFinger", screen);
		Assert.Equal(13, screen.Split('\n').Count(l => l.Contains("[background")));

		Type("BAT");
		Assert.Equal(1, PlayerPrefs.GetInt("currentArcadeSubLevel"));
		Type("FAN");
		// HOT completes the third word: the win adds 4 gold, 800 to 804, and 1 score, and saves
		// level 2 at once.
		screen = Type("HOT");
		Assert.Contains("BASEBALL BAT", screen);
		Assert.Contains("HOT DOG", screen);
		Assert.Equal(804, Player.gold);
		Assert.Equal(1, Player.score);
		Assert.Equal(2, PlayerPrefs.GetInt("currentArcadeLevel"));

		// Tapping the third cleared answer opens a lookup URL ending in its words joined by plus
		// signs.
		Tap("clearedAnswerText3");
		Assert.EndsWith("define+hot+dog", Driver.OpenedUrls.Last());
		screen = Tap("continueButton");
		Assert.Contains("levelText: LEVEL 2", screen);
		Assert.DoesNotContain("tutorialFinger", screen);

		screen = Tap("backButton");
		Assert.Contains("[PlayButton]", screen);

		// A sync that fails during the win still lets the player continue.
		Tap("PlayButton");
		Type("ICE");
		Type("FIRE");
		Servers.Offline.Add(WordGameServer.Host);
		// The host goes offline before PIE completes the level, so the sync forced after the win
		// fails too.
		Driver.TypeText("PIE");
		Driver.Run(1.05f);
		Player.SyncPlayerInfos();
		Driver.Settle();
		Assert.Contains("syncText: Connection Lost", Driver.Screen());
		Assert.Contains("levelText: LEVEL 3", Tap("continueButton"));
	}

	[Fact]
	public void TypedLettersGoBackByTapBackspaceAndClear()
	{
		Boot();
		Tap("PlayButton");
		string screen = Type("BA");
		Assert.Equal(11, screen.Split('\n').Count(l => l.Contains("[background")));
		// BA took 2 of 13 tiles, leaving 11; tapping filled slot 2 and then Backspace each return
		// one, back to 13.
		Tap("filledSlot#2");
		Assert.Equal(12, Driver.Screen().Split('\n').Count(l => l.Contains("[background")));
		Key(KeyCode.Backspace);
		Assert.Equal(13, Driver.Screen().Split('\n').Count(l => l.Contains("[background")));
		Assert.Contains("[clearButton] Clear (off)", Driver.Screen());

		// A letter that no free tile holds is ignored.
		Type("BQZ");
		// Only B is placed from BQZ; Clear returns it and no word was solved, so sub level stays
		// 0.
		screen = Tap("clearButton");
		Assert.Equal(13, screen.Split('\n').Count(l => l.Contains("[background")));
		Assert.Equal(0, Player.currentArcadeSubLevel);

		Tap("shuffleButton");
		Assert.Equal(13, Driver.Screen().Split('\n').Count(l => l.Contains("[background")));
	}

	[Fact]
	public void SolvedWordsSpendTheirTilesAndStaySolvedOnReentry()
	{
		Boot();
		Tap("PlayButton");
		string screen = Type("FAN");
		// Sub level keeps one bit per solved word: FAN, the second word, sets 2, where BAT alone
		// gave 1.
		Assert.Equal(2, Player.currentArcadeSubLevel);
		// BAT and HOT still need B, A, T, H, O: every other tile is spent.
		Assert.Equal(5, screen.Split('\n').Count(l => l.Contains("[background")));

		Tap("backButton");
		screen = Tap("PlayButton");
		Assert.Equal(5, screen.Split('\n').Count(l => l.Contains("[background")));
		Assert.Contains("[filledSlot#1] F", screen);
	}

	[Fact]
	public void RevealedFrontOrBackLettersCompleteTheTypedRest()
	{
		Boot();
		// Slot 0 (B of BAT) and slot 5 (N of FAN) revealed.
		Restart(("currentArcadeRevealCount", 1 | 32));
		Tap("PlayButton");
		Type("AT");
		Assert.Equal(1, Player.currentArcadeSubLevel);
		Type("FA");
		// BAT solved with revealed B gave 1; FA plus revealed N solves FAN, so the mask is 1 | 2 =
		// 3.
		Assert.Equal(3, Player.currentArcadeSubLevel);
		// Revealed letters in the middle do not count as a front or back run.
		Type("OT");
		// H in slot 6 is not revealed, so OT leaves the mask at 3.
		Assert.Equal(3, Player.currentArcadeSubLevel);
	}

	[Fact]
	public void RandomModeDrawsUpToTheArcadeLevelAndDrawsAgainOnWin()
	{
		Boot();
		Restart(("currentArcadeLevel", 3));
		for (int i = 0; i < 60; i++) {
			int level = Player.startRandomLevel();
			Assert.InRange(level, 1, 3);
		}
		Restart(("currentArcadeLevel", 1), ("currentRandomLevel", -1));
		string screen = Tap("RandomButton");
		Assert.Equal(1, Player.currentRandomLevel);
		Assert.Contains("levelText: LEVEL 1", screen);
		screen = SolveLevel(1);
		Assert.Contains("LEVEL 1 CLEARED!", screen);
		// A random win shows the cleared text but leaves arcade level at 1 and gold at 800, and
		// continue draws level 1 again, the only one in range.
		Assert.Equal(1, Player.currentArcadeLevel);
		Assert.Equal(800, Player.gold);
		Assert.Contains("levelText: LEVEL 1", Tap("continueButton"));
	}

	[Fact]
	public void PastTheLastLevelTheMenuShowsTheLastLevelDialog()
	{
		Boot();
		int last = WebLevel.GetSingleton().getNumberOfAvailableLevels();
		Restart(("currentArcadeLevel", last), ("rateMode", 0));
		Tap("PlayButton");
		SolveLevel(last);
		string screen = Tap("continueButton");
		Assert.Contains("LastLevelDialog", screen);
		Assert.Contains("[PlayButton]", screen);
		// Continuing past the last level returns to the menu with the dialog and saves last + 1.
		Assert.Equal(last + 1, Player.currentArcadeLevel);
	}

	[Fact]
	public void ShareOpensTheLevelAddress()
	{
		Boot();
		Restart(("currentArcadeLevel", 5));
		Tap("PlayButton");
		Tap("shareButton");
		Assert.Equal(GameConfig.ShareLevelUrl + "?lvl=5", Driver.OpenedUrls.Last());
	}

	[Fact]
	public void BackKeyClosesTheDialogThenLeavesPlayThenSendsTheAppBack()
	{
		Boot();
		Tap("PlayButton");
		Tap("coinButton");
		Assert.Contains("BuyCoinDialog", Driver.Screen());
		string screen = Key(KeyCode.Escape);
		Assert.DoesNotContain("BuyCoinDialog", screen);
		Assert.Contains("levelText", screen);

		SolveLevel(1);
		// Play cannot be left while the win screen shows.
		Assert.Contains("[continueButton]", Key(KeyCode.Escape));
		Tap("continueButton");
		screen = Key(KeyCode.Escape);
		Assert.Contains("[PlayButton]", screen);
		Assert.False(Driver.InBackground);
		Key(KeyCode.Escape);
		// Escape in play goes to the menu; only a further Escape in the menu sends the app to the
		// background.
		Assert.True(Driver.InBackground);
	}

	[Fact]
	public void FirstLaunchSeedsEveryKeyAndTheMigrationsRunOnce()
	{
		Boot();
		Assert.Equal("mobile", PlayerPrefs.GetString("dbMode"));
		Assert.Equal("received", PlayerPrefs.GetString("gold800"));
		Assert.Equal(1, PlayerPrefs.GetInt("adsCounter"));
		Assert.Equal(-1, PlayerPrefs.GetInt("currentRandomLevel"));
		Assert.Equal(800, Player.gold);

		// An install from before the reveal mask and the 800-coin start: counts become masks, +400 coins, once.
		File.WriteAllText(prefsPath, "{\"dbMode\":\"mobile\",\"gold\":100,\"currentArcadeRevealCount\":3,\"currentRandomRevealCount\":2,\"freeGoldRegenCounter\":\"0\"}");
		Boot();
		// Old counts become masks of that many low bits: 3 gives 7, 2 gives 3; gold 100 plus 400
		// gives 500.
		Assert.Equal(500, Player.gold);
		Assert.Equal(7, Player.currentArcadeRevealCount);
		Assert.Equal(3, Player.currentRandomRevealCount);
		Assert.Equal(1, PlayerPrefs.GetInt("adsCounter"));
		// A second boot leaves gold and mask unchanged, proving the migration ran once.
		Boot();
		Assert.Equal(500, Player.gold);
		Assert.Equal(7, Player.currentArcadeRevealCount);
	}
}
