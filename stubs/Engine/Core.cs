// Stand-in for the engine's value types and static services: vectors, Color, Rect, Mathf, Random, Time,
// Debug, Input, Screen, Application, the Android bridge, audio, particles, fonts, sprites and text assets.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float inx, float iny) { x = inx; y = iny; }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float inx, float iny, float inz) { x = inx; y = iny; z = inz; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float inx, float iny, float inz, float inw) { x = inx; y = iny; z = inz; w = inw; }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float inr, float ing, float inb, float ina = 1f) { r = inr; g = ing; b = inb; a = ina; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color Lerp(Color x, Color y, float t) { return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float inx, float iny, float inwidth, float inheight) { x = inx; y = iny; width = inwidth; height = inheight; }
	}

	public static class Mathf
	{
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
	}

	public static class Random
	{
		internal static System.Random generator = new System.Random();
		public static float value { get { return (float)generator.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static float timeScale = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	public enum KeyCode { None, Backspace, Escape, Space, Delete }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		public static string inputString = string.Empty;
		public static bool multiTouchEnabled = true;
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
	}

	public static class Screen
	{
		/// <summary>
		/// In Unity, Screen.width and height are read-only properties. Here they are plain fields
		/// that Driver.Boot sets.
		/// </summary>
		public static int width = 1242;
		public static int height = 2208;
	}

	public enum RuntimePlatform { Android }

	public static class Application
	{
		public static string identifier { get { return Environment.GetEnvironmentVariable("APP_IDENTIFIER") ?? "com.example.thlthw"; } }
		/// <summary>
		/// This stub always reports Android, while Unity reports the platform the build runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void OpenURL(string url)
		{
			Driver.OpenedUrls.Add(url);
			Driver.Print("[open] " + url);
		}
	}

	// The Android bridge: only the activity's moveTaskToBack, which sends the app to the background.
	public class AndroidJavaObject
	{
		public T Call<T>(string methodName, params object[] args)
		{
			// Only moveTaskToBack has an effect, and every call returns default(T). Unity forwards
			// the call to the Java object.
			if (methodName == "moveTaskToBack") {
				Driver.InBackground = true;
				Driver.Print("[app] moved to the background");
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
		/// <summary>
		/// This returns a new T instead of reading the Java static field, as Unity does.
		/// </summary>
		public T GetStatic<T>(string fieldName) where T : new() { return new T(); }
	}

	public class AudioClip : Object
	{
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		// Every clip played, with the listener volume at that moment.
		public static readonly List<string> Played = new List<string>();
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			// No sound is played, unlike Unity. The stub only records the clip name, and skips
			// even that when the listener volume is zero.
			if (clip != null && AudioListener.volume > 0) Played.Add(clip.name);
		}
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public bool loop = true;
		public float duration = 1f;
		readonly float startTime = Time.time;
		/// <summary>
		/// The system counts as alive while it loops or until the duration has passed since
		/// creation. Unity instead checks whether the system still has particles or is emitting.
		/// </summary>
		public bool IsAlive() { return loop || Time.time - startTime < duration; }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public enum TextAnchor { MiddleCenter, MiddleLeft, MiddleRight }

	public struct CharacterInfo
	{
		public int advance;
	}

	// A font without glyph art: every character advances six tenths of the font size.
	public class Font : Object
	{
		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			info = new CharacterInfo { advance = (int)Math.Round(size * 0.6f) };
			return true;
		}
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int inwidth, int inheight) { width = inwidth; height = inheight; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}
}
