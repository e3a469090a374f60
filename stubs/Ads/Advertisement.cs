// Stands in for the Unity Ads service (UnityEngine.Advertisements): always supported and ready; an ad
// finishes at once. Shown ads are recorded in Advertisement.Shown and logged.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		// Placements of the ads shown, in order (read by tests and the host)
		public static readonly List<string> Shown = new List<string>();

		// Test hook: false makes every placement not ready
		public static bool StandInReady = true;

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool IsReady()
		{
			return StandInReady;
		}

		public static bool IsReady(string inplacementId)
		{
			return StandInReady;
		}

		public static void Show()
		{
			Show("video", null);
		}

		// The ad is watched to the end at once
		public static void Show(string inplacementId, ShowOptions inoptions)
		{
			Shown.Add(inplacementId);
			Debug.Log("[ad] shown: " + inplacementId);
			if (inoptions != null && inoptions.resultCallback != null) {
				inoptions.resultCallback(ShowResult.Finished);
			}
		}
	}
}
