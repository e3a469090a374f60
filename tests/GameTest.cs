using System;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The engine stand-in and the game keep static state, as one process does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the root view through the driver with a PlayerPrefs file of its own, and acts as a player.
public abstract class GameTest : IDisposable
{
	protected readonly string prefsPath = Path.Combine(Path.GetTempPath(), "thlthw-test-" + Guid.NewGuid().ToString("N") + ".json");

	// A start of the app; what a restart of the process would put back is put back, then setup runs.
	protected string Boot(Action setup = null)
	{
		GlobalState.allowUserInput = true;
		GameConfig.NeedOnlineLevelFile = false;
		Servers.Reset();
		Advertisement.Shown.Clear();
		Advertisement.StandInReady = true;
		UnityEngine.Purchasing.UnityPurchasing.StandInPaysFromNowOn(false);
		WebLevel.GetSingleton().LoadResourceFromJsonString(Resources.Load<TextAsset>("levels").text);
		setup?.Invoke();
		Driver.Boot(prefsPath: prefsPath);
		return Driver.Screen();
	}

	// Sets saved values as an earlier session left them, then starts the app again.
	protected string Restart(params (string key, int value)[] ints)
	{
		foreach ((string key, int value) in ints) PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
		return Boot();
	}

	protected static string Tap(string name)
	{
		Assert.True(Driver.Tap(name), "no " + name + " on the screen:\n" + Driver.Screen());
		Driver.Settle();
		return Driver.Screen();
	}

	protected static string Type(string letters)
	{
		Driver.TypeText(letters);
		Driver.Settle();
		return Driver.Screen();
	}

	protected static string Key(KeyCode key)
	{
		Driver.Key(key);
		Driver.Settle();
		return Driver.Screen();
	}

	protected static string Answer(int level, int row)
	{
		return WebLevel.GetSingleton().getAnswerOfLevelAtIndex(level, row);
	}

	// Types the three answers of the level on screen; the win screen follows.
	protected static string SolveLevel(int level)
	{
		Type(Answer(level, 0));
		Type(Answer(level, 1));
		return Type(Answer(level, 2));
	}

	protected static Player Player { get { return UnityEngine.Object.FindObjectOfType<Player>(); } }

	public void Dispose()
	{
		File.Delete(prefsPath);
		Assert.Empty(Driver.Errors);
	}
}
