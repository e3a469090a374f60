// Stands in for the iTween tweening library: MoveTo, ScaleTo and ColorTo with the Hashtable keys the game uses.
// A tween is a behaviour on the target that moves the value over game time, then calls its callbacks by SendMessage.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour, StandIn.IBusy
{
	public enum LoopType
	{
		none
	}

	public enum EaseType
	{
		easeOutBack,
		easeOutExpo
	}

	enum Kind
	{
		Move,
		Scale,
		Color
	}

	Kind kind;
	float delay;
	float duration;
	EaseType easeType = EaseType.easeOutExpo;
	string onStart;
	GameObject onStartTarget;
	string onComplete;
	GameObject onCompleteTarget;

	Vector3 toVector;
	Color toColor;
	Vector3 fromVector;
	Graphic[] graphics;
	Color[] fromColors;

	float elapsed;
	bool started;
	bool finished;

	// Moves localPosition (the value is in the parent's space)
	public static void MoveTo(GameObject intarget, Hashtable inargs)
	{
		iTween tween = Launch(intarget, inargs, Kind.Move);
		tween.toVector = (Vector3)Arg(inargs, "position");
	}

	public static void ScaleTo(GameObject intarget, Hashtable inargs)
	{
		iTween tween = Launch(intarget, inargs, Kind.Scale);
		tween.toVector = (Vector3)Arg(inargs, "scale");
	}

	// Tweens the color of the object's Graphic (Text or Image)
	public static void ColorTo(GameObject intarget, Hashtable inargs)
	{
		iTween tween = Launch(intarget, inargs, Kind.Color);
		tween.toColor = (Color)Arg(inargs, "color");
	}

	static iTween Launch(GameObject intarget, Hashtable inargs, Kind inkind)
	{
		// A new tween of the same kind on the same object replaces the old one
		foreach (iTween other in intarget.GetComponents<iTween>()) {
			if (other.kind == inkind) {
				other.finished = true;
				Destroy(other);
			}
		}

		iTween tween = intarget.AddComponent<iTween>();
		tween.kind = inkind;
		tween.delay = ToFloat(Arg(inargs, "delay"));
		tween.duration = ToFloat(Arg(inargs, "time"));
		object ease = Arg(inargs, "easeType");
		if (ease is EaseType) {
			tween.easeType = (EaseType)ease;
		} else if (ease is string) {
			System.Enum.TryParse((string)ease, true, out tween.easeType);
		}
		tween.onStart = Arg(inargs, "onstart") as string;
		tween.onStartTarget = Arg(inargs, "onstarttarget") as GameObject;
		tween.onComplete = Arg(inargs, "oncomplete") as string;
		tween.onCompleteTarget = Arg(inargs, "oncompletetarget") as GameObject;
		return tween;
	}

	// Keys are read without regard to case ("easeType", "easetype")
	static object Arg(Hashtable inargs, string inkey)
	{
		foreach (DictionaryEntry entry in inargs) {
			if (entry.Key is string key && string.Equals(key, inkey, System.StringComparison.OrdinalIgnoreCase)) {
				return entry.Value;
			}
		}
		return null;
	}

	// time and delay come as double or float
	static float ToFloat(object invalue)
	{
		return invalue == null ? 0f : System.Convert.ToSingle(invalue);
	}

	void Update()
	{
		if (finished) {
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed < delay) {
			return;
		}
		if (!started) {
			started = true;
			TakeStartValues();
			Call(onStart, onStartTarget);
		}

		float percent = duration <= 0f ? 1f : (elapsed - delay) / duration;
		if (percent >= 1f) {
			// the end value exactly
			Apply(1f);
			finished = true;
			Call(onComplete, onCompleteTarget);
			Destroy(this);
			return;
		}
		Apply(Ease(percent));
	}

	// The tween starts from the values the object has when its delay is over
	void TakeStartValues()
	{
		if (kind == Kind.Move) {
			fromVector = transform.localPosition;
		} else if (kind == Kind.Scale) {
			fromVector = transform.localScale;
		} else {
			Graphic graphic = GetComponent<Graphic>();
			graphics = graphic != null ? new Graphic[] { graphic } : new Graphic[0];
			fromColors = new Color[graphics.Length];
			for (int index = 0; index < graphics.Length; index++) {
				fromColors[index] = graphics[index].color;
			}
		}
	}

	void Apply(float inamount)
	{
		if (kind == Kind.Move) {
			transform.localPosition = Vector3.Lerp(fromVector, toVector, inamount);
		} else if (kind == Kind.Scale) {
			transform.localScale = Vector3.Lerp(fromVector, toVector, inamount);
		} else {
			for (int index = 0; index < graphics.Length; index++) {
				if (graphics[index] != null) {
					graphics[index].color = Color.Lerp(fromColors[index], toColor, inamount);
				}
			}
		}
	}

	float Ease(float inpercent)
	{
		if (easeType == EaseType.easeOutBack) {
			// overshoots a little, then settles
			const float overshoot = 1.70158f;
			float t = inpercent - 1f;
			return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
		}
		return 1f - System.MathF.Pow(2f, -10f * inpercent);
	}

	void Call(string inmethod, GameObject intarget)
	{
		if (string.IsNullOrEmpty(inmethod)) {
			return;
		}
		// no target given: the tweened object; a given target that is gone gets nothing
		if (intarget is null) {
			gameObject.SendMessage(inmethod);
		} else if (intarget != null) {
			intarget.SendMessage(inmethod);
		}
	}
}
