// Stands in for the level file host (levels-cdn.example): /g<game id>/levels/levels-<version>.json is
// the file Servers/Data/levels-<version>.json next to the built assemblies (game 28 only).
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace StandIn
{
	public static class LevelsCdn
	{
		public const string Host = "levels-cdn.example";

		static readonly Regex levelFilePath = new Regex(@"^/g28/levels/levels-([A-Za-z0-9_-]+)\.json$");

		internal static byte[] Answer(string inpath)
		{
			Match match = levelFilePath.Match(inpath);
			if (!match.Success) {
				return Servers.NotFound();
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Servers", "Data", "levels-" + match.Groups[1].Value + ".json");
			if (!File.Exists(file)) {
				return Servers.NotFound();
			}
			return File.ReadAllBytes(file);
		}
	}
}
