// Not engine API: the driver that plays the engine's part for the console start and the tests. It boots a
// root view, runs frames, feeds taps, letters and keys, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
	public static class Driver
	{
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> Requests = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static bool InBackground;
		public static TextWriter Output = Console.Out;

		internal static void Print(string line) { Output.WriteLine(line); }

		// Starts afresh: clears the scene, sets the screen and the PlayerPrefs file, instantiates the root view and lets it settle.
		public static GameObject Boot(string path = "Prefabs/AppDirector", int width = 1242, int height = 2208, string prefsPath = null)
		{
			Runtime.Clear();
			OpenedUrls.Clear();
			Requests.Clear();
			Errors.Clear();
			InBackground = false;
			UnityEngine.Screen.width = width;
			UnityEngine.Screen.height = height;
			PlayerPrefs.Use(prefsPath);
			GameObject root = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
			Settle();
			return root;
		}

		public static void Frame()
		{
			Runtime.Frame();
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 0.0001f; t += Runtime.FrameTime) Frame();
		}

		// Runs at least minSeconds, then on while a tween, a request or a timed wait is in progress, up to maxSeconds.
		public static void Settle(float minSeconds = 0.2f, float maxSeconds = 10f)
		{
			float t = 0;
			for (; t < minSeconds; t += Runtime.FrameTime) Frame();
			for (; t < maxSeconds && Runtime.Busy(); t += Runtime.FrameTime) Frame();
		}

		public static void TypeText(string letters)
		{
			Input.inputString = letters;
			Frame();
			Input.inputString = string.Empty;
		}

		// Down for one frame, up the next.
		public static void Key(KeyCode key)
		{
			Input.down.Add(key);
			Frame();
			Input.down.Clear();
			Input.up.Add(key);
			Frame();
			Input.up.Clear();
		}

		// A shown image as large as the screen (such as the dialog cover) takes the taps meant for what lies under it.
		static bool Covers(GameObject go)
		{
			Image image = go.GetComponent<Image>();
			Vector2 size = ((RectTransform)go.transform).sizeDelta;
			return image != null && image.enabled && image.fadedAlpha * image.color.a > 0.01f && size.x >= UnityEngine.Screen.width && size.y >= UnityEngine.Screen.height;
		}

		// Taps an active button or press handler by its name, by name#k when several share it, or by its label;
		// false when there is none, or when it lies under a cover.
		public static bool Tap(string target)
		{
			List<GameObject> drawn = Runtime.ActiveObjects().ToList();
			int cover = drawn.FindLastIndex(Covers);
			List<Entry> tappable = Entries().Where(e => e.tappable && drawn.IndexOf(e.go) > cover).ToList();
			Entry hit = tappable.FirstOrDefault(e => e.id == target || e.Name == target)
				?? tappable.LastOrDefault(e => e.Interactable && string.Equals(e.label, target, StringComparison.OrdinalIgnoreCase))
				?? tappable.LastOrDefault(e => string.Equals(e.label, target, StringComparison.OrdinalIgnoreCase));
			if (hit == null) return false;
			Button button = hit.go.GetComponent<Button>();
			Guard(() => {
				if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
				foreach (IPointerDownHandler handler in hit.go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(new PointerEventData());
			});
			return true;
		}

		public static bool SetText(string target, string value)
		{
			Entry hit = Entries().FirstOrDefault(e => e.go.GetComponent<InputField>() != null && (e.id == target || e.Name == target));
			if (hit == null) return false;
			hit.go.GetComponent<InputField>().text = value;
			return true;
		}

		// Like the engine, an exception in a script is logged and the loop goes on; tests read Errors.
		internal static void Guard(Action action)
		{
			try {
				action();
			} catch (Exception e) {
				Exception inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Errors.Add(inner.ToString());
				UnityEngine.Debug.Log(inner);
			}
		}

		class Entry
		{
			public GameObject go;
			public int indent;
			public bool tappable;
			public string id, label, line;
			public string Name { get { return go.name.Replace("(Clone)", string.Empty); } }
			public bool Interactable { get { Button b = go.GetComponent<Button>(); return b == null || b.interactable; } }
		}

		static string Visible(Text text)
		{
			bool shown = text != null && text.enabled && text.text != string.Empty && text.fadedAlpha * text.color.a > 0.01f;
			return shown ? string.Join(" ", text.text.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)) : null;
		}

		// The active objects in sibling order that show something: texts, buttons, input fields, and the scenes and dialogs under a root.
		static List<Entry> Entries()
		{
			List<Entry> entries = new List<Entry>();
			foreach (GameObject root in Runtime.roots.ToList()) {
				foreach (Transform child in root.transform.children.ToList()) Collect(child.gameObject, 1, 0, false, entries);
			}
			foreach (IGrouping<string, Entry> same in entries.Where(e => e.tappable).GroupBy(e => e.Name)) {
				int k = 1;
				foreach (Entry e in same) e.id = same.Count() > 1 ? e.Name + "#" + k++ : e.Name;
			}
			return entries;
		}

		static void Collect(GameObject go, int depth, int indent, bool underButton, List<Entry> entries)
		{
			if (!go.activeSelf) return;
			Entry e = new Entry { go = go, indent = indent };
			e.tappable = go.GetComponent<Button>() != null || go.GetComponent<IPointerDownHandler>() != null;
			InputField input = go.GetComponent<InputField>();
			string text = Visible(go.GetComponent<Text>());
			if (e.tappable) {
				e.label = string.Join(" ", go.GetComponentsInChildren<Text>().Select(Visible).Where(s => s != null));
			} else if (input != null) {
				e.line = e.Name + ": [" + input.text + "]";
			} else if (text != null && !underButton) {
				e.line = e.Name + ": " + text;
			} else if (depth == 1) {
				e.line = e.Name;
			}
			bool shown = e.tappable || e.line != null;
			if (shown) entries.Add(e);
			foreach (Transform child in go.transform.children.ToList()) Collect(child.gameObject, depth + 1, shown ? indent + 1 : indent, underButton || e.tappable, entries);
		}

		// The printout: one line an item, indented under the item that holds it; "(off)" marks a button that cannot be pressed.
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Entry e in Entries()) {
				string line = e.line ?? "[" + e.id + "]" + (e.label == string.Empty ? string.Empty : " " + e.label) + (e.Interactable ? string.Empty : " (off)");
				sb.Append(new string(' ', e.indent * 2)).AppendLine(line);
			}
			return sb.ToString();
		}
	}
}
