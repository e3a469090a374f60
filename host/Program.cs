// The console start: plays the engine's part. Boots Prefabs/AppDirector, reads one command a line from standard
// input (tap NAME, type LETTERS, key KEYCODE, text NAME VALUE, wait SECONDS, screen, offline HOST, online HOST,
// quit), runs a moment of game time after each and prints the screen.
using System;
using System.Globalization;
using StandIn;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		// The first bare integer argument sets the width and any later one sets the height. So
		// "720 1280" gives 720x1280, and "720 1280 900" ends with a height of 900.
		int width = 1242, height = 2208;
		int size = 0;
		foreach (string arg in args) {
			if (arg == "--online-levels") {
				GameConfig.NeedOnlineLevelFile = true;
			} else if (int.TryParse(arg, out int n)) {
				if (size++ == 0) width = n; else height = n;
			}
		}
		Driver.Boot("Prefabs/AppDirector", width, height);
		PrintScreen();
		// The "> " prompt is written only for an interactive console, so piped command files print
		// just the screens.
		bool prompt = !Console.IsInputRedirected;
		while (true) {
			if (prompt) Console.Write("> ");
			string line = Console.ReadLine();
			if (line == null) break;
			line = line.Trim();
			if (line == string.Empty) continue;
			// Splitting into at most two parts keeps the spaces inside the argument, such as a
			// text value. The rest is trimmed because extra spaces after the command stay in it.
			string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			string command = parts[0].ToLowerInvariant();
			string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
			if (command == "quit" || command == "exit") break;
			// False means an unknown command or an argument that does not parse. The usage line is
			// shown, and the screen is neither settled nor reprinted.
			if (!Execute(command, rest)) {
				Console.WriteLine("? " + line + "  (commands: tap NAME, type LETTERS, key KEYCODE, text NAME VALUE, wait SECONDS, screen, offline HOST, online HOST, quit)");
				continue;
			}
			// Settle runs game time until pending tweens, requests and timed waits end, so the
			// printout shows what the command did. The screen command only reprints.
			if (command != "screen") Driver.Settle();
			PrintScreen();
		}
		return 0;
	}

	static bool Execute(string command, string rest)
	{
		switch (command) {
			case "tap":
				// A missing button is reported but still counts as handled, so the screen is
				// printed again.
				if (!Driver.Tap(rest)) Console.WriteLine("no button " + rest + " to tap on the screen");
				return true;
			case "type":
				Driver.TypeText(rest);
				return true;
			case "key":
				if (!Enum.TryParse(rest, true, out KeyCode key)) return false;
				Driver.Key(key);
				return true;
			case "text":
				string[] nameValue = rest.Split(' ', 2);
				if (!Driver.SetText(nameValue[0], nameValue.Length > 1 ? nameValue[1] : string.Empty)) Console.WriteLine("no input field " + nameValue[0]);
				return true;
			case "wait":
				// The invariant culture makes "0.5" parse the same on any locale.
				if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return false;
				Driver.Run(seconds);
				return true;
			case "offline":
				Servers.Offline.Add(rest);
				return true;
			case "online":
				Servers.Offline.Remove(rest);
				return true;
			case "screen":
				return true;
		}
		return false;
	}

	static void PrintScreen()
	{
		Console.WriteLine("==== screen ====");
		Console.Write(Driver.Screen());
		Console.WriteLine("================");
	}
}
