/*
 * Drives the game by tapping named buttons and checks the screen text each tap returns, saved
 * PlayerPrefs, Player fields and the URLs recorded as opened. Each test begins with Boot, some
 * seed saved values through Restart, and the three more-games tests share DrawOurGames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Settings, rating, reset and more games, and the rules they rest on.
public class MenuTests : GameTest
{
	[Fact]
	public void SoundOffIsSavedAndAppliedAtTheNextStart()
	{
		// Volume is forced to 1 before each boot, so the 0 after the second boot can only come
		// from the saved mute value.
		AudioListener.volume = 1;
		Boot();
		string screen = Tap("SettingsButton");
		Assert.Contains("versionText: Version: " + GameConfig.VersionString, screen);
		Assert.Contains("[offButton]", Tap("onButton"));
		Assert.Equal(1, PlayerPrefs.GetInt("mute"));
		Tap("closeButton");

		AudioListener.volume = 1;
		Boot();
		Assert.Equal(0, AudioListener.volume);
		Tap("SettingsButton");
		Tap("offButton");
		Assert.Equal(0, PlayerPrefs.GetInt("mute"));
		Assert.Equal(1, AudioListener.volume);
	}

	[Fact]
	public void StarsLightUpToTheTappedOneAndACommentOpensMail()
	{
		Boot();
		Tap("RateButton");
		// Tapping dark star 3 lights stars 1 to 3; tapping yellow star 1 then lowers the rating so
		// star 2 goes dark.
		string screen = Tap("starDark3");
		Assert.Contains("[starYellow3]", screen);
		Assert.Contains("[starDark4]", screen);
		screen = Tap("starYellow1");
		Assert.Contains("[starYellow1]", screen);
		Assert.Contains("[starDark2]", screen);
		Assert.True(Driver.SetText("commentField", "More levels please"));
		screen = Tap("RateNowButton");
		Assert.Equal(RateMode.Rated, Player.rateMode);
		// Subject and comment go out form-encoded, spaces as plus signs, in exactly one opened
		// URL.
		Assert.Equal("mailto:support@studio.example?subject=Rate+3+Lines+3+Words&body=More+levels+please", Driver.OpenedUrls.Single());
		Assert.DoesNotContain("[RateButton]", screen);
	}

	[Fact]
	public void RatingWithoutACommentOnlyRatesAndTheFifthStarRatesAtOnce()
	{
		Boot();
		Tap("RateButton");
		Tap("starDark4");
		Tap("RateNowButton");
		Assert.Empty(Driver.OpenedUrls);
		Assert.Equal(RateMode.Rated, Player.rateMode);

		Restart(("rateMode", 1));
		Tap("RateButton");
		// After a restart with rateMode 1, the fifth star opens the store at once and closes the
		// dialog without RateNowButton.
		string screen = Tap("starDark5");
		Assert.Equal("market://details?id=" + Application.identifier, Driver.OpenedUrls.Single());
		Assert.DoesNotContain("StarDialog", screen);
		Assert.Equal(RateMode.Rated, Player.rateMode);
	}

	[Theory]
	[InlineData("NoButton", 0, false)]
	[InlineData("RateNowButton", 0, true)]
	[InlineData("RemindButton", 2, false)]
	public void TheRateDialogAfterContinueIntoLevelThirteen(string button, int mode, bool opensStore)
	{
		Boot();
		Restart(("currentArcadeLevel", 11));
		Tap("PlayButton");
		SolveLevel(11);
		Assert.DoesNotContain("RateDialog", Tap("continueButton"));
		SolveLevel(12);
		// Only the continue into level 13 shows the dialog; RateNowButton leaves mode 0 yet opens
		// the store, while RemindButton sets 2.
		Assert.Contains("RateDialog", Tap("continueButton"));
		Assert.DoesNotContain("RateDialog", Tap(button));
		Assert.Equal(mode, Player.rateMode);
		Assert.Equal(opensStore, Driver.OpenedUrls.Contains("market://details?id=" + Application.identifier));
	}

	[Fact]
	public void TheRateButtonInPlayRemindsAndOpensTheStore()
	{
		Boot();
		Tap("PlayButton");
		string screen = Tap("rateButton");
		Assert.Equal(RateMode.Remind, Player.rateMode);
		Assert.Equal("market://details?id=" + Application.identifier, Driver.OpenedUrls.Single());
		Assert.DoesNotContain("[rateButton]", screen);
	}

	[Fact]
	public void ResetGoesBackToLevelOneOnlyOnYes()
	{
		Boot();
		Restart(("currentArcadeLevel", 6), ("currentArcadeSubLevel", 3), ("currentArcadeRevealCount", 5), ("score", 5));
		Tap("ResetButton");
		Tap("NoButton");
		Tap("ResetButton");
		Tap("closeButton");
		Assert.Equal(6, Player.currentArcadeLevel);

		Tap("ResetButton");
		Tap("YesButton");
		// Yes resets level to 1 and clears sub level and reveal mask, but keeps the score of 5.
		Assert.Equal(1, PlayerPrefs.GetInt("currentArcadeLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("currentArcadeSubLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("currentArcadeRevealCount"));
		Assert.Equal(5, Player.score);
		Assert.Contains("levelText: LEVEL 1", Tap("PlayButton"));
	}

	static List<string> DrawOurGames(int draws)
	{
		// ToList copies every URL opened in the test so far, not just these draws.
		for (int i = 0; i < draws; i++) Tap("MoreGamesButton");
		return Driver.OpenedUrls.ToList();
	}

	[Fact]
	public void MoreGamesDrawsFromTheWeightedListButNeverThisApp()
	{
		Boot(() => GameServer.OurGames = new List<GameServer.OurGame> {
			new GameServer.OurGame(3, "com.example.a", "com.example.amazon.a"),
			new GameServer.OurGame(0, "com.example.none", "com.example.amazon.none"),
			new GameServer.OurGame(1, "com.example.b", "com.example.amazon.b"),
			new GameServer.OurGame(9, Application.identifier, "com.example.amazon.thlthw"),
		});
		// Weight 0 is never drawn and this app's own entry is skipped despite weight 9, so draws
		// split about 3 to 1, near 150 a and 50 b.
		List<string> opened = DrawOurGames(200);
		int a = opened.Count(u => u == "market://details?id=com.example.a");
		int b = opened.Count(u => u == "market://details?id=com.example.b");
		Assert.Equal(200, a + b);
		Assert.InRange(b, 1, a - 1);
	}

	[Fact]
	public void AnAmazonBuildOpensTheAmazonStore()
	{
		Environment.SetEnvironmentVariable("APP_IDENTIFIER", "com.example.amazon.thlthw");
		try {
			Boot();
			Assert.All(DrawOurGames(30), u => Assert.StartsWith("amzn://apps/android?p=com.example.amazon.", u));
			Assert.DoesNotContain("amzn://apps/android?p=com.example.amazon.thlthw", Driver.OpenedUrls);
		} finally {
			// Cleared in finally so the identifier does not reach later tests when an assertion
			// fails.
			Environment.SetEnvironmentVariable("APP_IDENTIFIER", null);
		}
	}

	[Fact]
	public void ABadOurGamesReplyKeepsTheFallbackList()
	{
		Boot(() => Servers.Offline.Add(GameServer.Host));
		// With the server host offline at boot, every draw still comes from a list not fetched
		// from the server.
		Assert.All(DrawOurGames(20), u => Assert.StartsWith("market://details?id=com.eldevik.", u));
	}
}
