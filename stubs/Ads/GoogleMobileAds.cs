// Stands in for Google's mobile ads plugin (GoogleMobileAds.Api): an ad loads on LoadAd and raises its
// events when shown. Shown ads are counted (ShownCount) and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		// Test devices change nothing for the stand-in ads
		public class Builder
		{
			public Builder AddTestDevice(string indeviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }
		public double Amount { get; set; }
	}

	public class InterstitialAd
	{
		public static int ShownCount;

		public event EventHandler<EventArgs> OnAdClosed;

		string adUnitId;
		bool loaded;
		bool destroyed;

		public InterstitialAd(string inadUnitId)
		{
			adUnitId = inadUnitId;
		}

		public void LoadAd(AdRequest inrequest)
		{
			loaded = !destroyed;
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		// One load, one show; closing ends it
		public void Show()
		{
			if (!loaded) {
				return;
			}
			loaded = false;
			ShownCount++;
			Debug.Log("[ad] shown: interstitial " + adUnitId);
			if (OnAdClosed != null) {
				OnAdClosed(this, EventArgs.Empty);
			}
		}

		public void Destroy()
		{
			destroyed = true;
			loaded = false;
		}
	}

	public class RewardBasedVideoAd
	{
		public static int ShownCount;

		static RewardBasedVideoAd instance = new RewardBasedVideoAd();

		public static RewardBasedVideoAd Instance
		{
			get { return instance; }
		}

		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		string adUnitId;
		bool loaded;

		public void LoadAd(AdRequest inrequest, string inadUnitId)
		{
			adUnitId = inadUnitId;
			loaded = true;
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		// Watched to the end: rewarded, then closed
		public void Show()
		{
			if (!loaded) {
				return;
			}
			loaded = false;
			ShownCount++;
			Debug.Log("[ad] shown: rewarded " + adUnitId);
			if (OnAdRewarded != null) {
				OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
			}
			if (OnAdClosed != null) {
				OnAdClosed(this, EventArgs.Empty);
			}
		}
	}
}
