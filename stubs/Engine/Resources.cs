// Stand-in for the engine's Resources folder and prefab instantiation: a view is a JSON object tree
// (Resources/<path>.json next to the built assemblies, see README), any other file is a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out Object cached)) return cached;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file)) return null;
			string text = File.ReadAllText(file);
			JsonElement root = JsonDocument.Parse(text).RootElement;
			string name = Path.GetFileName(path);
			Object asset = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("components", out _)
				? new GameObject(name) { view = root }
				: new TextAsset { name = name, text = text };
			loaded[path] = asset;
			return asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	internal static class Views
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Instantiate(GameObject template)
		{
			List<(GameObject, JsonElement)> made = new List<(GameObject, JsonElement)>();
			Runtime.building++;
			GameObject root;
			try {
				root = Build(template.view.Value, made);
				foreach ((GameObject go, JsonElement def) in made) {
					if (!def.TryGetProperty("components", out JsonElement comps)) continue;
					foreach (JsonProperty comp in comps.EnumerateObject()) {
						Component c = go.GetComponent(FindType(comp.Name));
						foreach (JsonProperty member in comp.Value.EnumerateObject()) Apply(c, member, root);
					}
				}
			} finally {
				Runtime.building--;
			}
			root.name = template.name + "(Clone)";
			Runtime.roots.Add(root);
			if (root.activeInHierarchy) Runtime.Wake(root);
			return root;
		}

		static GameObject Build(JsonElement def, List<(GameObject, JsonElement)> made)
		{
			GameObject go = new GameObject(def.GetProperty("name").GetString());
			made.Add((go, def));
			if (def.TryGetProperty("active", out JsonElement active)) go.activeFlag = active.GetBoolean();
			if (def.TryGetProperty("components", out JsonElement comps)) {
				foreach (JsonProperty comp in comps.EnumerateObject()) {
					Type t = FindType(comp.Name);
					if (t == null) throw new InvalidOperationException("Unknown component type " + comp.Name);
					if (!(t == typeof(RectTransform) || t == typeof(Transform))) go.AddComponent(t);
				}
			}
			if (def.TryGetProperty("children", out JsonElement children)) {
				foreach (JsonElement child in children.EnumerateArray()) Build(child, made).transform.SetParent(go.transform, false);
			}
			return go;
		}

		// A component type by its short name, from any loaded assembly or any assembly beside this one.
		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out Type cachedType)) return cachedType;
			Func<Type> search = () => AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
				.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			Type t = search();
			if (t == null) {
				foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll")) {
					try { Assembly.LoadFrom(dll); } catch (Exception) { }
				}
				t = search();
			}
			return types[name] = t;
		}

		static void Apply(Component c, JsonProperty member, GameObject root)
		{
			MemberInfo m = null;
			for (Type t = c.GetType(); t != null && m == null; t = t.BaseType) {
				m = (MemberInfo)t.GetField(member.Name, AnyMember | BindingFlags.DeclaredOnly) ?? t.GetProperty(member.Name, AnyMember | BindingFlags.DeclaredOnly);
			}
			if (m == null) throw new InvalidOperationException(c.GetType().Name + " has no member " + member.Name);
			FieldInfo f = m as FieldInfo;
			PropertyInfo p = m as PropertyInfo;
			Type type = f != null ? f.FieldType : p.PropertyType;
			if (typeof(UnityEvent).IsAssignableFrom(type)) {
				UnityEvent ev = (UnityEvent)(f != null ? f.GetValue(c) : p.GetValue(c));
				foreach (JsonElement call in member.Value.EnumerateArray()) Bind(ev, call.GetString(), c.gameObject, root);
				return;
			}
			object value = Convert(member.Value, type, root);
			if (f != null) f.SetValue(c, value); else p.SetValue(c, value);
		}

		static GameObject Find(GameObject root, string name)
		{
			GameObject found = root.Walk(false).FirstOrDefault(o => o.name == name);
			if (found == null) throw new InvalidOperationException("No object named " + name + " in view " + root.name);
			return found;
		}

		static object Convert(JsonElement v, Type type, GameObject root)
		{
			// A reference to an object or component is looked up by name in the new view only,
			// through Find, which throws when no object has that name.
			if (type == typeof(GameObject)) return Find(root, v.GetString());
			if (typeof(Component).IsAssignableFrom(type)) return Find(root, v.GetString()).GetComponent(type);
			if (typeof(Object).IsAssignableFrom(type)) {
				// An asset reference such as a sprite or font becomes a new empty object carrying
				// only the given name, not a loaded asset as in Unity.
				Object placeholder = (Object)Activator.CreateInstance(type);
				placeholder.name = v.GetString();
				return placeholder;
			}
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(int)) return v.GetInt32();
			if (type == typeof(float)) return v.GetSingle();
			if (type == typeof(double)) return v.GetDouble();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
			float[] n = v.EnumerateArray().Select(e => e.GetSingle()).Concat(new float[4]).ToArray();
			if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
			if (type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
			if (type == typeof(Color)) return new Color(n[0], n[1], n[2], v.GetArrayLength() > 3 ? n[3] : 1f);
			throw new InvalidOperationException("Cannot set a " + type.Name + " from a view");
		}

		// "Type.Method" or "Type.Method(arg)", bound to the nearest component of Type from the object up to the view's root.
		static void Bind(UnityEvent ev, string call, GameObject go, GameObject root)
		{
			int dot = call.IndexOf('.'), open = call.IndexOf('(');
			string typeName = call.Substring(0, dot);
			string methodName = open < 0 ? call.Substring(dot + 1) : call.Substring(dot + 1, open - dot - 1);
			string arg = open < 0 ? null : call.Substring(open + 1, call.Length - open - 2);
			Type type = FindType(typeName);
			Component target = null;
			for (Transform t = go.transform; t != null && target == null; t = t == root.transform ? null : t.parent) {
				target = t.gameObject.GetComponent(type);
			}
			if (target == null) throw new InvalidOperationException("No " + typeName + " above " + go.name + " for " + call);
			MethodInfo method = type.GetMethods(AnyMember).First(mi => mi.Name == methodName && mi.GetParameters().Length == (arg == null ? 0 : 1));
			object[] args = arg == null ? new object[0] : new object[] { System.Convert.ChangeType(arg, method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
			ev.AddListener(() => method.Invoke(target, args));
		}
	}
}
