// Stand-in for the engine's player loop: the scene roots, Awake/Start/Update, coroutines and game time.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	// Marks a behaviour that still has work in progress (such as a running tween); Driver.Settle waits for it.
	public interface IBusy
	{
	}

	internal static class Runtime
	{
		internal const float FrameTime = 1f / 30f;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static int frame;
		internal static int building;

		internal static IEnumerable<GameObject> ActiveObjects()
		{
			return roots.ToList().SelectMany(r => r.Walk(true));
		}

		internal static void Register(Behaviour b)
		{
			b.createdFrame = frame;
			behaviours.Add(b);
		}

		// Awake for every behaviour that has not had it, in the object's active part.
		internal static void Wake(GameObject go)
		{
			if (building > 0) return;
			foreach (Behaviour b in go.Walk(true).SelectMany(o => o.components.OfType<Behaviour>()).ToList()) {
				if (!b.awoken && !b.destroyed) {
					b.awoken = true;
					Invoke(b, "Awake");
				}
			}
		}

		// Calls the most derived method of that name, whatever its visibility.
		internal static void Invoke(Component target, string methodName, params object[] args)
		{
			for (System.Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
				if (m != null) {
					Driver.Guard(() => m.Invoke(target, args));
					return;
				}
			}
		}

		static bool Live(Behaviour b)
		{
			return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;
		}

		// One frame: Start for behaviours created before this frame, Update for all started ones, then coroutines.
		internal static void Frame()
		{
			frame++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			behaviours.RemoveAll(b => b.destroyed);
			foreach (Behaviour b in behaviours.ToList()) {
				if (!b.started && b.createdFrame < frame && Live(b)) {
					b.started = true;
					Invoke(b, "Start");
				}
			}
			foreach (Behaviour b in behaviours.ToList()) {
				if (b.started && Live(b)) Invoke(b, "Update");
			}
			foreach (MonoBehaviour mb in behaviours.OfType<MonoBehaviour>().ToList()) {
				foreach (Coroutine co in mb.coroutines.ToList()) {
					if (mb.coroutines.Contains(co) && co.Ready) co.Step();
				}
			}
		}

		internal static bool Busy()
		{
			return behaviours.Any(b => (b is IBusy || b is UnityEngine.UI.Graphic g && g.fading) && Live(b))
				|| behaviours.OfType<MonoBehaviour>().Any(mb => !mb.destroyed && mb.coroutines.Any(co => co.Waiting));
		}

		internal static void Clear()
		{
			foreach (GameObject go in roots.ToList()) Object.Destroy(go);
			behaviours.Clear();
		}
	}
}
