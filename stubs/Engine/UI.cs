// Stand-in for the engine's UI (Graphic, Text, Image, Button, InputField), UnityEvent and the pointer-down
// event interface. Nothing is drawn: the Driver prints the texts and buttons instead.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> listeners = new List<Action>();
		public void AddListener(Action call) { listeners.Add(call); }
		public void Invoke() { foreach (Action call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		float alphaFrom = 1f, alphaTo = 1f, fadeStart, fadeTime;

		// The faded alpha, reached over duration seconds of game time.
		internal float fadedAlpha
		{
			get { return fadeTime <= 0 ? alphaTo : alphaFrom + (alphaTo - alphaFrom) * Mathf.Clamp01((Time.time - fadeStart) / fadeTime); }
		}

		internal bool fading { get { return fadeTime > 0 && Time.time - fadeStart < fadeTime; } }

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			alphaFrom = fadedAlpha;
			alphaTo = alpha;
			fadeStart = Time.time;
			fadeTime = duration;
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public Font font = new Font();
		public TextAnchor alignment;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public Sprite overrideSprite;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public Events.UnityEvent onClick = new Events.UnityEvent();
	}

	public class InputField : Behaviour
	{
		public string text = string.Empty;
	}
}
