/*
 * Drives the game from a fresh boot with taps and typed letters, and checks coins, hints, ads and
 * purchases. A fresh boot starts at 800 coins, as the store test checks. Restart saves the given
 * PlayerPrefs values and then boots again. Tap settles the frame loop before the screen and the
 * live Player are read, so each assertion sees the state after pending work has run.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// Hints, coins, ads and purchases, and the rules they rest on.
public class CoinTests : GameTest
{
	[Fact]
	public void RevealChargesSixtyAndIsKeptInTheMaskOnReentry()
	{
		Boot();
		Tap("PlayButton");
		Tap("hintsButton");
		// Reveal opens a confirm step, and nothing is charged until confirmButton is tapped.
		string screen = Tap("revealButton");
		Assert.Contains("[confirmButton]", screen);
		// The first empty slot is selected; tapping slot 5 (N of FAN) selects it instead.
		Tap("emptySlot#5");
		screen = Tap("confirmButton");
		// The 800 starting coins minus the 60 reveal price give 740.
		Assert.Equal(740, Player.gold);
		// The count is kept as a mask of revealed slots: slot 5 alone gives 1<<5 = 32.
		Assert.Equal(32, PlayerPrefs.GetInt("currentArcadeRevealCount"));
		Assert.Contains("[filledSlot] N (off)", screen);

		Tap("hintsButton");
		Tap("revealButton");
		// Cancelling the second reveal keeps gold at 740 and closes the confirm step.
		screen = Tap("cancelButton");
		Assert.Equal(740, Player.gold);
		Assert.DoesNotContain("[confirmButton]", screen);

		Tap("backButton");
		// Leaving and playing again restores N from the saved count.
		Assert.Contains("[filledSlot] N (off)", Tap("PlayButton"));
		// Revealing the rest of a word solves it.
		Type("FA");
		// Typing F and A fills the remaining slots, which solves the word and moves play to
		// sub-level 2.
		Assert.Equal(2, Player.currentArcadeSubLevel);
	}

	[Fact]
	public void SkipCostsTwoHundredAndWinsTheLevel()
	{
		Boot();
		Tap("PlayButton");
		Tap("hintsButton");
		string screen = Tap("skipButton");
		Assert.Contains("BASEBALL BAT", screen);
		Assert.Contains("[continueButton]", screen);
		// The skip's 200 comes off first and the won level pays 4 back: 800 - 200 + 4 = 604.
		Assert.Equal(800 - 200 + 4, Player.gold);
		Assert.Equal(2, Player.currentArcadeLevel);
	}

	[Fact]
	public void TooFewCoinsForABoosterOpensTheShop()
	{
		Boot();
		// 199 is one coin short of the 200 skip price, so the shop opens instead and nothing is
		// taken.
		Restart(("gold", 199));
		Tap("PlayButton");
		Tap("hintsButton");
		Assert.Contains("[Pack1Button]", Tap("skipButton"));
		Assert.Equal(199, Player.gold);

		// In the same way, 59 is one coin short of the 60 reveal price.
		Restart(("gold", 59));
		Tap("PlayButton");
		Tap("hintsButton");
		Assert.Contains("[Pack1Button]", Tap("revealButton"));
		Assert.Equal(59, Player.gold);
	}

	[Fact]
	public void BoosterPricesDecideWhatCanBeUsed()
	{
		Boot();
		Restart(("gold", 119));
		Assert.True(Player.CanUseBooster(1));
		Assert.True(Player.CanUseBooster(2));
		Assert.False(Player.CanUseBooster(3));
		Assert.False(Player.CanUseBooster(4));
		Assert.False(Player.CanUseBooster(6));

		// Level 3's three answers have 13 letters in all, so the hints dialog offers no letter to remove.
		Restart(("currentArcadeLevel", 3));
		Tap("PlayButton");
		Tap("hintsButton");
		// Only the button's interactable flag is checked; the button is not tapped.
		Assert.False(Object.FindObjectOfType<BoostersDialog>().bombButton.GetComponent<UnityEngine.UI.Button>().interactable);
	}

	[Fact]
	public void TheStoreDeclinesUnlessATestMakesItPay()
	{
		Boot();
		Tap("coinButton");
		string screen = Tap("Pack2Button");
		Assert.Contains("Purchase failed", screen);
		Assert.Equal(800, Player.gold);

		Tap("closeButton");
		UnityPurchasing.StandInPaysFromNowOn(true);
		Tap("coinButton");
		screen = Tap("Pack2Button");
		Assert.Contains("Purchase succeeded", screen);
		// Pack2 adds 800, giving 800 + 800 = 1600, and the purchased key records the same 800.
		Assert.Contains("goldText: 1600", screen);
		Assert.Equal(800, PlayerPrefs.GetInt("purchased"));
	}

	[Fact]
	public void FreeCoinsByRewardedAdThenACountdown()
	{
		Boot();
		Tap("PlayButton");
		Assert.Contains("[freeCoinsButton] Ads -> 60 Coins", Driver.Screen());
		string screen = Tap("freeCoinsButton");
		Assert.Contains("You received 60 coins", screen);
		// One rewarded ad pays 60: 800 + 60 = 860.
		Assert.Equal(860, Player.gold);
		Assert.Single(Advertisement.Shown);
		Assert.Equal(2, PlayerPrefs.GetInt("adsCounter"));
		// The middle field may read 00 or 01, so the running countdown still matches after the
		// time spent settling.
		Assert.Matches(@"\[freeCoinsButton\] 00:0[01]:\d\d", screen);

		// While the timer runs a press gives nothing.
		Tap("closeButton");
		Tap("freeCoinsButton");
		Assert.Equal(860, Player.gold);
	}

	[Fact]
	public void WithoutAUnityAdTheAdMobRewardIsPaidOnTheNextFrameAndTheAdsCounterStopsAtThree()
	{
		Boot();
		// With no Unity ad ready, the reward has to come through the AdMob rewarded video.
		Advertisement.StandInReady = false;
		Tap("PlayButton");
		// ShownCount is static and Boot does not reset it, so the check is made against the count
		// before the tap.
		int shown = GoogleMobileAds.Api.RewardBasedVideoAd.ShownCount;
		Assert.Contains("You received 60 coins", Tap("freeCoinsButton"));
		Assert.Equal(shown + 1, GoogleMobileAds.Api.RewardBasedVideoAd.ShownCount);
		Assert.Equal(860, Player.gold);

		// Two more claims from a counter of 2 would reach 4 if the counter did not stop; it stays
		// at 3.
		Player.ClaimFreeCoins();
		Player.ClaimFreeCoins();
		Assert.Equal(3, PlayerPrefs.GetInt("adsCounter"));
	}

	[Fact]
	public void StuckOnLevelSevenOffersTheSkipByAd()
	{
		Boot();
		Restart(("currentArcadeLevel", 7));
		Tap("PlayButton");
		// After 25 runs the skip offer is not up yet; six more runs bring it up.
		Driver.Run(25);
		Assert.DoesNotContain("SkipWatchAdsDialog", Driver.Screen());
		Driver.Run(6);
		Driver.Settle();
		// Declining closes the offer, and 40 more runs do not bring it back on this level.
		string screen = Tap("NoButton");
		Assert.DoesNotContain("SkipWatchAdsDialog", screen);
		Driver.Run(40);
		Assert.DoesNotContain("SkipWatchAdsDialog", Driver.Screen());

		Restart(("currentArcadeLevel", 11));
		Tap("PlayButton");
		Driver.Run(46);
		Driver.Settle();
		// Driver.Tap does not settle, so the state right after the ad can be checked before the
		// win screen appears.
		Assert.True(Driver.Tap("WatchButton"));
		Driver.Run(2);
		Assert.Single(Advertisement.Shown);
		Assert.DoesNotContain("[continueButton]", Driver.Screen());
		Driver.Settle();
		// The win screen comes only after a further settle, and the skip moves play from level 11
		// to 12.
		Assert.Contains("[continueButton]", Driver.Screen());
		Assert.Equal(12, Player.currentArcadeLevel);
	}

	[Fact]
	public void NoSkipByAdAfterAHintOrOnOtherLevels()
	{
		Boot();
		// A reveal count of 1 marks a hint used on level 7, and the offer stays away even after 35
		// runs.
		Restart(("currentArcadeLevel", 7), ("currentArcadeRevealCount", 1));
		Tap("PlayButton");
		Driver.Run(35);
		Assert.DoesNotContain("SkipWatchAdsDialog", Driver.Screen());

		// Level 8 with no hints used gets no offer within 50 runs either.
		Restart(("currentArcadeLevel", 8), ("currentArcadeRevealCount", 0));
		Tap("PlayButton");
		Driver.Run(50);
		Assert.DoesNotContain("SkipWatchAdsDialog", Driver.Screen());
	}

	[Fact]
	public void InterstitialsFromLevelNineOnlyForPlayersWhoNeverBought()
	{
		Boot();
		Restart(("currentArcadeLevel", 9), ("rateMode", 0));
		Tap("PlayButton");
		SolveLevel(9);
		Tap("continueButton");
		// Finishing level 9 shows no interstitial; finishing level 10 shows the first one.
		Assert.Empty(Advertisement.Shown);
		SolveLevel(10);
		Tap("continueButton");
		Assert.Single(Advertisement.Shown);

		// A saved purchase of 300 stops interstitials on the same two levels.
		Restart(("currentArcadeLevel", 9), ("purchased", 300));
		Tap("PlayButton");
		SolveLevel(9);
		Tap("continueButton");
		SolveLevel(10);
		Tap("continueButton");
		Assert.Empty(Advertisement.Shown);
	}
}
