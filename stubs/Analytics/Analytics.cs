// Stands in for Unity Analytics (UnityEngine.Analytics): enabled, and every custom event is recorded
// in Analytics.Events (name and a copy of its data) for tests to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string name, IDictionary<string, object> data)>();

		public static bool enabled { get; set; } = true;

		public static void CustomEvent(string incustomEventName, IDictionary<string, object> ineventData)
		{
			Dictionary<string, object> data = ineventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(ineventData);
			Events.Add((incustomEventName, data));
		}
	}
}
