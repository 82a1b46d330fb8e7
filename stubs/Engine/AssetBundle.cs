// Stand-in for the engine's AssetBundle and AssetBundleCreateRequest (UnityEngine). Instead of the engine's
// binary bundles it reads the stand-in bundle format described here (BundleReader below).
//
// ==== STAND-IN BUNDLE FORMAT ====
// Plain UTF-8 text (a BOM is allowed, CRLF or LF lines). A bundle is a list of assets. Each asset starts
// with a header line and runs until the next header:
//     @asset <Type> <name> [settings]
// The first asset is the bundle's mainAsset; Load(name) finds the first asset of that exact name,
// Load(name, type) the first of that name and type. <Type> is a class deriving from UnityEngine.Object,
// found by name in the loaded assemblies ("Material" or "UnityEngine.Material"; nested "Outer+Inner").
// A name with blanks or , ( ) [ ] { } = " in it is written in double quotes.
// Lines whose first non-blank character is '#' are comments; blank lines are skipped (not inside a text).
//
// 1. Text (TextAsset): the header ends with <<DELIM; the lines after it up to a line that is DELIM (blanks
//    around it ignored) are the text, verbatim, joined with "\n" (no final newline):
//        @asset TextAsset entry <<END_OF_LUA
//        print("hi") -- any characters at all
//        END_OF_LUA
//
// 2. Data and art assets (ScriptableObject classes, Texture2D, Material, Shader, Mesh, AudioClip, Font,
//    RuntimeAnimatorController ...): the settings are on the header line and on the (indented) lines below
//    it, any number per line, separated by blanks. A setting is field=value (a public field or a public
//    settable property) or a call of a public method Name(value, value ...):
//        @asset Texture2D bg width=256 height=128
//        @asset StringHolder uiatlas content=[updateui, common]
//        @asset actorfile hero
//            mSkeleton=hero_skel  mDefault=[body, head]
//            mContent=[
//                {mEquipName=body mBundleName=hero_body mMatName=hero_mat mPartName=body}
//            ]
//        @asset Material hero_mat shader="Mobile/Diffuse" mainTexture=@bg
//            SetColor(_Color, (1, 1, 1, 1))  SetFloat(_Cutoff, 0.5)
//
// 3. Prefabs (GameObject): the header is the prefab's root object (named like the asset); the lines under
//    it describe its tree:
//        - <name> [object settings]     a child object of the nearest line above it that is indented
//                                       less (a "-" line or the header)
//        + <ComponentType> [settings]   a component on the nearest object above it that is indented less;
//                                       settings as in 2 ("+ Transform" is the object's own transform)
//    Object settings (on "-" lines and on the GameObject header): layer=<number or layer name>,
//    active=<true|false>, tag=<text>, pos=(x,y,z) local position, rot=(x,y,z) local euler angles,
//    scale=(x,y,z) local scale (default (0,0,0), (0,0,0), (1,1,1)). Indent with blanks, consistently.
//        @asset GameObject frame layer=5
//          + UIPanel depth=1
//          - bg pos=(0,40,0)
//            + UISprite spriteName=bg width=100 height=20
//            + BoxCollider size=(100,20,0)
//          - title
//            + UILabel text="Hello, world" color=(1,0.8,0,1)
//          + uiview container=&bg
//
// Values (each converted to the type of the field, property or parameter that receives it):
//   number           12  -3.5  1e-3
//   bool             true  false
//   text             a bare word (no blanks nor , ( ) [ ] { } "), or "quoted" with \" \\ \n \r \t \uXXXX
//                    (a text starting with @ or & is written in quotes)
//   enum             a member name (Sliced) or a number
//   struct           (a, b, ...) passed to the struct's constructor taking that many values:
//                    Vector2 (x,y)  Vector3 (x,y,z)  Vector4 (x,y,z,w)  Quaternion (x,y,z,w)  Color (r,g,b[,a])
//   list, array      [v, v, v]  for a List<T> or T[] (the commas may be left out)
//   plain object     {field=value field=value}  a [Serializable] class or struct, also as a list item
//   null             null  (the text "null" is written in quotes)
//   asset            @name  another asset of this bundle (also one written further down). A component-typed
//                    field given a prefab takes the prefab root's component of that type, e.g.
//                    atlas=@updateui takes the UIAtlas on the prefab "updateui".
//   prefab object    &path  an object of the same prefab, by names from its root: & (or &.) is the root,
//                    &bg/title a descendant. A GameObject field takes the object, a Transform field its
//                    transform, another component field the object's first component of that type.
//   shader           a Shader field also takes a shader name (the text goes to Shader.Find).
// A value may run over several lines while a ( [ or { is open.
// A bundle with an error is not loaded: the error is logged with its line number and the result is null.
// ==== END OF FORMAT ====
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private readonly List<KeyValuePair<string, Object>> assets;
		private bool unloaded;

		private AssetBundle(List<KeyValuePair<string, Object>> content)
		{
			assets = content;
		}

		// Read at once; the request is already done when it is returned.
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return new AssetBundleCreateRequest(CreateFromMemoryImmediate(binary));
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			try {
				return new AssetBundle(BundleReader.Read(binary));
			} catch (FormatException e) {
				Debug.LogError("AssetBundle: " + e.Message);
				return null;
			}
		}

		public Object mainAsset
		{
			get { return unloaded || assets.Count == 0 ? null : assets[0].Value; }
		}

		public Object Load(string name)
		{
			return Load(name, null);
		}

		public Object Load(string name, Type type)
		{
			if (unloaded)
				return null;
			for (int i = 0; i < assets.Count; i++) {
				if (assets[i].Key == name && (type == null || type.IsInstanceOfType(assets[i].Value)))
					return assets[i].Value;
			}
			return null;
		}

		// Unload(false) keeps the assets already taken; Unload(true) destroys them too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloaded)
				return;
			unloaded = true;
			if (!unloadAllLoadedObjects)
				return;
			for (int i = 0; i < assets.Count; i++) {
				if (assets[i].Value != null)
					DestroyImmediate(assets[i].Value);
			}
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		private readonly AssetBundle bundle;

		internal AssetBundleCreateRequest(AssetBundle result)
		{
			bundle = result;
			isDone = true;
		}

		public AssetBundle assetBundle
		{
			get { return bundle; }
		}
	}

	// Reads the stand-in bundle format (documented at the top of this file). Errors are FormatExceptions
	// whose message starts with "line N:".
	internal static class BundleReader
	{
		private abstract class Value
		{
		}

		private sealed class Word : Value
		{
			public string text;
			public bool quoted;
		}

		// '(' a struct's values, '[' a list
		private sealed class Seq : Value
		{
			public char kind;
			public List<Value> items;
		}

		private sealed class Obj : Value
		{
			public List<Item> items;
		}

		// '@' an asset of the bundle, '&' an object of the same prefab
		private sealed class Ref : Value
		{
			public char kind;
			public string target;
		}

		// key=value, or a call key(args) when args is not null
		private sealed class Item
		{
			public string key;
			public Value value;
			public List<Value> args;
		}

		private sealed class Statement
		{
			public int line;
			public int indent;
			public string text;
		}

		private sealed class Decl
		{
			public int line;
			public Type type;
			public string name;
			public string headerRest;
			public string body;
			public List<Statement> statements = new List<Statement>();
			public Dictionary<string, GameObject> paths;
		}

		private sealed class Pending
		{
			public object target;
			public List<Item> items;
			public Decl decl;
			public int line;
		}

		private static FormatException Error(int line, string message)
		{
			return new FormatException("line " + line + ": " + message);
		}

		public static List<KeyValuePair<string, Object>> Read(byte[] data)
		{
			if (data == null)
				throw new FormatException("no data");
			int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			string text = Encoding.UTF8.GetString(data, start, data.Length - start);
			List<Decl> decls = Split(text.Split('\n'));
			if (decls.Count == 0)
				throw new FormatException("no @asset in the bundle");

			List<KeyValuePair<string, Object>> result = new List<KeyValuePair<string, Object>>();
			List<Pending> pending = new List<Pending>();
			foreach (Decl d in decls)
				result.Add(new KeyValuePair<string, Object>(d.name, Create(d, pending)));
			Dictionary<string, List<Object>> byName = new Dictionary<string, List<Object>>();
			foreach (KeyValuePair<string, Object> a in result) {
				List<Object> list;
				if (!byName.TryGetValue(a.Key, out list))
					byName[a.Key] = list = new List<Object>();
				list.Add(a.Value);
			}
			foreach (Pending p in pending) {
				foreach (Item item in p.items) {
					try {
						Apply(p.target, item, p.decl, byName, p.line);
					} catch (FormatException e) {
						throw new FormatException(e.Message + " (setting " + item.key + " on " + p.target.GetType().Name + ")");
					} catch (Exception e) {
						Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
						throw Error(p.line, "setting " + item.key + " on " + p.target.GetType().Name + ": " + inner.Message);
					}
				}
			}
			return result;
		}

		// ---- lines into asset declarations ----

		private static List<Decl> Split(string[] lines)
		{
			List<Decl> decls = new List<Decl>();
			Decl current = null;
			for (int i = 0; i < lines.Length; i++) {
				string raw = lines[i].TrimEnd('\r');
				string trimmed = raw.Trim();
				if (trimmed.Length == 0 || trimmed[0] == '#')
					continue;
				int number = i + 1;
				StringBuilder joined = new StringBuilder(raw);
				int depth = Depth(raw);
				while (depth > 0) {
					i++;
					if (i >= lines.Length)
						throw Error(number, "a ( [ or { is never closed");
					string next = lines[i].TrimEnd('\r');
					if (next.Trim().StartsWith("#", StringComparison.Ordinal))
						continue;
					joined.Append(' ').Append(next);
					depth += Depth(next);
				}
				int indent = 0;
				while (indent < raw.Length && char.IsWhiteSpace(raw[indent]))
					indent++;
				string statement = joined.ToString().Trim();

				if (statement.StartsWith("@asset", StringComparison.Ordinal) && (statement.Length == 6 || char.IsWhiteSpace(statement[6]))) {
					Scanner s = new Scanner(statement.Substring(6), number);
					current = new Decl();
					current.line = number;
					string typeName = s.ReadName("an asset type");
					current.name = s.ReadName("an asset name");
					current.type = TypeIndex.Find(typeName);
					if (current.type == null)
						throw Error(number, "unknown type " + typeName);
					if (typeof(Component).IsAssignableFrom(current.type) || current.type.IsAbstract)
						throw Error(number, typeName + " cannot be an asset (components go inside a GameObject prefab)");
					string rest = s.Rest().Trim();
					if (current.type == typeof(TextAsset)) {
						if (!rest.StartsWith("<<", StringComparison.Ordinal) || rest.Length == 2)
							throw Error(number, "a TextAsset header ends with <<DELIMITER");
						string delimiter = rest.Substring(2).Trim();
						List<string> body = new List<string>();
						while (true) {
							i++;
							if (i >= lines.Length)
								throw Error(number, "the text is not closed by a line " + delimiter);
							string line = lines[i].TrimEnd('\r');
							if (line.Trim() == delimiter)
								break;
							body.Add(line);
						}
						current.body = string.Join("\n", body);
					} else {
						current.headerRest = rest;
					}
					decls.Add(current);
					continue;
				}
				if (current == null)
					throw Error(number, "text before the first @asset line");
				if (current.type == typeof(TextAsset))
					throw Error(number, "unexpected line after the text of TextAsset " + current.name);
				Statement st = new Statement();
				st.line = number;
				st.indent = indent;
				st.text = statement;
				current.statements.Add(st);
			}
			return decls;
		}

		// Brackets opened minus closed, outside quotes.
		private static int Depth(string line)
		{
			int depth = 0;
			bool quoted = false;
			for (int i = 0; i < line.Length; i++) {
				char c = line[i];
				if (quoted) {
					if (c == '\\')
						i++;
					else if (c == '"')
						quoted = false;
				} else if (c == '"') {
					quoted = true;
				} else if (c == '(' || c == '[' || c == '{') {
					depth++;
				} else if (c == ')' || c == ']' || c == '}') {
					depth--;
				}
			}
			return depth;
		}

		// ---- creating the assets (settings are applied once every asset exists) ----

		private static Object Create(Decl d, List<Pending> pending)
		{
			if (d.type == typeof(TextAsset)) {
				TextAsset t = new TextAsset();
				t.name = d.name;
				t.SetText(d.body);
				return t;
			}
			if (d.type == typeof(GameObject))
				return CreatePrefab(d, pending);
			Object obj;
			try {
				obj = (Object)Activator.CreateInstance(d.type, true);
			} catch (Exception e) {
				throw Error(d.line, "cannot create a " + d.type.Name + ": " + e.Message);
			}
			obj.name = d.name;
			AddPending(pending, obj, new Scanner(d.headerRest, d.line).ReadItems('\0'), d, d.line);
			foreach (Statement st in d.statements)
				AddPending(pending, obj, new Scanner(st.text, st.line).ReadItems('\0'), d, st.line);
			return obj;
		}

		private static void AddPending(List<Pending> pending, object target, List<Item> items, Decl d, int line)
		{
			if (items.Count == 0)
				return;
			Pending p = new Pending();
			p.target = target;
			p.items = items;
			p.decl = d;
			p.line = line;
			pending.Add(p);
		}

		private struct Level
		{
			public int indent;
			public GameObject go;
			public string path;
		}

		private static GameObject CreatePrefab(Decl d, List<Pending> pending)
		{
			GameObject root = GameObject.CreateAsset(d.name);
			d.paths = new Dictionary<string, GameObject>();
			d.paths[""] = root;
			SetObject(root, new Scanner(d.headerRest, d.line).ReadItems('\0'), d.line);
			List<Level> stack = new List<Level>();
			Level top;
			top.indent = -1;
			top.go = root;
			top.path = "";
			stack.Add(top);
			foreach (Statement st in d.statements) {
				char mark = st.text[0];
				if ((mark != '-' && mark != '+') || st.text.Length < 2 || !char.IsWhiteSpace(st.text[1]))
					throw Error(st.line, "a prefab line is \"- <object name> ...\" or \"+ <component type> ...\"");
				while (stack.Count > 1 && stack[stack.Count - 1].indent >= st.indent)
					stack.RemoveAt(stack.Count - 1);
				Level owner = stack[stack.Count - 1];
				Scanner s = new Scanner(st.text.Substring(1), st.line);
				string word = s.ReadName(mark == '-' ? "an object name" : "a component type");
				List<Item> items = s.ReadItems('\0');
				if (mark == '-') {
					GameObject go = new GameObject(word);
					go.transform.parent = owner.go.transform;
					Level level;
					level.indent = st.indent;
					level.go = go;
					level.path = owner.path.Length == 0 ? word : owner.path + "/" + word;
					if (!d.paths.ContainsKey(level.path))
						d.paths[level.path] = go;
					SetObject(go, items, st.line);
					stack.Add(level);
				} else {
					Type type = TypeIndex.Find(word);
					if (type == null)
						throw Error(st.line, "unknown type " + word);
					if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
						throw Error(st.line, word + " is not a component type");
					Component c = owner.go.AddComponent(type);
					if (c == null)
						throw Error(st.line, "cannot add a " + word);
					AddPending(pending, c, items, d, st.line);
				}
			}
			return root;
		}

		// Object settings: layer, active, tag, pos, rot, scale.
		private static void SetObject(GameObject go, List<Item> items, int line)
		{
			Vector3 pos = Vector3.zero;
			Vector3 rot = Vector3.zero;
			Vector3 scale = Vector3.one;
			bool active = true;
			foreach (Item item in items) {
				if (item.args != null)
					throw Error(line, "an object takes no calls (" + item.key + ")");
				switch (item.key) {
				case "layer":
					Word w = item.value as Word;
					int layer;
					if (w == null)
						throw Error(line, "layer is a number or a layer name");
					if (!int.TryParse(w.text, NumberStyles.Integer, CultureInfo.InvariantCulture, out layer)) {
						layer = LayerMask.NameToLayer(w.text);
						if (layer < 0)
							throw Error(line, "unknown layer " + w.text);
					}
					go.layer = layer;
					break;
				case "active":
					active = (bool)Convert(item.value, typeof(bool), null, null, line);
					break;
				case "tag":
					go.tag = (string)Convert(item.value, typeof(string), null, null, line);
					break;
				case "pos":
					pos = (Vector3)Convert(item.value, typeof(Vector3), null, null, line);
					break;
				case "rot":
					rot = (Vector3)Convert(item.value, typeof(Vector3), null, null, line);
					break;
				case "scale":
					scale = (Vector3)Convert(item.value, typeof(Vector3), null, null, line);
					break;
				default:
					throw Error(line, "unknown object setting " + item.key + " (layer, active, tag, pos, rot, scale)");
				}
			}
			Transform t = go.transform;
			t.localPosition = pos;
			t.localEulerAngles = rot;
			t.localScale = scale;
			go.SetActive(active);
		}

		// ---- settings ----

		private static void Apply(object target, Item item, Decl d, Dictionary<string, List<Object>> byName, int line)
		{
			Type type = target.GetType();
			if (item.args != null) {
				foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance)) {
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != item.key || ps.Length != item.args.Count || m.IsGenericMethodDefinition)
						continue;
					object[] values = new object[ps.Length];
					try {
						for (int i = 0; i < ps.Length; i++)
							values[i] = Convert(item.args[i], ps[i].ParameterType, d, byName, line);
					} catch (FormatException) {
						continue;
					}
					m.Invoke(target, values);
					return;
				}
				throw Error(line, type.Name + " has no public method " + item.key + " taking these " + item.args.Count + " values");
			}
			for (Type t = type; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(item.key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsInitOnly && !f.IsLiteral) {
					f.SetValue(target, Convert(item.value, f.FieldType, d, byName, line));
					return;
				}
				PropertyInfo p = t.GetProperty(item.key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (p != null && p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null) {
					p.SetValue(target, Convert(item.value, p.PropertyType, d, byName, line));
					return;
				}
			}
			throw Error(line, type.Name + " has no public field or settable property " + item.key);
		}

		private static object Convert(Value v, Type type, Decl d, Dictionary<string, List<Object>> byName, int line)
		{
			Word word = v as Word;
			Seq seq = v as Seq;
			if (word != null && !word.quoted && word.text == "null") {
				if (type.IsValueType)
					throw Error(line, "null given for a " + type.Name);
				return null;
			}
			if (type == typeof(Shader) && word != null)
				return Shader.Find(word.text);
			if (typeof(Object).IsAssignableFrom(type))
				return Reference(v, type, d, byName, line);
			if (type == typeof(string) || type == typeof(object)) {
				if (word == null)
					throw Error(line, "text expected");
				return word.text;
			}
			if (type.IsEnum) {
				if (word == null)
					throw Error(line, "a " + type.Name + " member expected");
				try {
					return Enum.Parse(type, word.text.Replace('|', ','));
				} catch (ArgumentException) {
					throw Error(line, word.text + " is not a " + type.Name);
				}
			}
			if (type == typeof(bool)) {
				if (word != null && word.text == "true")
					return true;
				if (word != null && word.text == "false")
					return false;
				throw Error(line, "true or false expected");
			}
			if (type.IsPrimitive || type == typeof(decimal)) {
				if (word == null)
					throw Error(line, "a number expected for a " + type.Name);
				try {
					return System.Convert.ChangeType(word.text, type, CultureInfo.InvariantCulture);
				} catch (Exception) {
					throw Error(line, word.text + " is not a " + type.Name);
				}
			}
			if (type.IsArray) {
				if (seq == null || seq.kind != '[')
					throw Error(line, "a list [..] expected for a " + type.Name);
				Type element = type.GetElementType();
				Array array = Array.CreateInstance(element, seq.items.Count);
				for (int i = 0; i < seq.items.Count; i++)
					array.SetValue(Convert(seq.items[i], element, d, byName, line), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				if (seq == null || seq.kind != '[')
					throw Error(line, "a list [..] expected for a " + type.Name);
				Type element = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (Value item in seq.items)
					list.Add(Convert(item, element, d, byName, line));
				return list;
			}
			if (seq != null && seq.kind == '(' && type.IsValueType) {
				foreach (ConstructorInfo ctor in type.GetConstructors()) {
					ParameterInfo[] ps = ctor.GetParameters();
					if (ps.Length != seq.items.Count)
						continue;
					object[] values = new object[ps.Length];
					for (int i = 0; i < ps.Length; i++)
						values[i] = Convert(seq.items[i], ps[i].ParameterType, d, byName, line);
					return ctor.Invoke(values);
				}
				throw Error(line, type.Name + " has no constructor taking " + seq.items.Count + " values");
			}
			Obj obj = v as Obj;
			if (obj != null && !type.IsAbstract && !type.IsInterface) {
				object instance;
				if (type.IsValueType || type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
					instance = Activator.CreateInstance(type, true);
				else
					instance = RuntimeHelpers.GetUninitializedObject(type);
				foreach (Item item in obj.items)
					Apply(instance, item, d, byName, line);
				return instance;
			}
			throw Error(line, "this value cannot be made into a " + type.Name);
		}

		private static object Reference(Value v, Type type, Decl d, Dictionary<string, List<Object>> byName, int line)
		{
			Ref r = v as Ref;
			if (r == null)
				throw Error(line, "a reference (@asset or &path) expected for a " + type.Name);
			if (r.kind == '@') {
				List<Object> found;
				if (byName.TryGetValue(r.target, out found)) {
					foreach (Object o in found) {
						object fit = Fit(o, type);
						if (fit != null)
							return fit;
					}
				}
				throw Error(line, "no asset " + r.target + " usable as a " + type.Name);
			}
			if (d == null || d.paths == null)
				throw Error(line, "&" + r.target + ": & references are for objects of the same prefab");
			string path = r.target.Trim('/');
			if (path == ".")
				path = "";
			GameObject go;
			if (!d.paths.TryGetValue(path, out go))
				throw Error(line, "no object &" + r.target + " in prefab " + d.name);
			object result = Fit(go, type);
			if (result == null)
				throw Error(line, "object &" + r.target + " has no " + type.Name);
			return result;
		}

		// The object itself, or the GameObject / component of the wanted type that goes with it; else null.
		private static object Fit(Object o, Type type)
		{
			if (type.IsInstanceOfType(o))
				return o;
			GameObject go = o as GameObject;
			if ((object)go == null && o is Component)
				go = ((Component)o).gameObject;
			if ((object)go == null)
				return null;
			if (type == typeof(GameObject))
				return go;
			if (type == typeof(Transform))
				return go.transform;
			if (typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return null;
		}

		// ---- reading one statement ----

		private sealed class Scanner
		{
			private readonly string s;
			private readonly int line;
			private int pos;

			public Scanner(string text, int lineNumber)
			{
				s = text ?? "";
				line = lineNumber;
			}

			public string Rest()
			{
				return s.Substring(pos);
			}

			private bool AtEnd
			{
				get { return pos >= s.Length; }
			}

			private void SkipBlanks()
			{
				while (pos < s.Length && char.IsWhiteSpace(s[pos]))
					pos++;
			}

			private static bool IsBare(char c, bool allowEquals)
			{
				if (char.IsWhiteSpace(c))
					return false;
				switch (c) {
				case ',':
				case '(':
				case ')':
				case '[':
				case ']':
				case '{':
				case '}':
				case '"':
					return false;
				case '=':
					return allowEquals;
				}
				return true;
			}

			private string ReadBare(bool allowEquals)
			{
				int start = pos;
				while (pos < s.Length && IsBare(s[pos], allowEquals))
					pos++;
				return s.Substring(start, pos - start);
			}

			private string ReadQuoted()
			{
				pos++;
				StringBuilder b = new StringBuilder();
				while (true) {
					if (AtEnd)
						throw Error(line, "a quoted text is not closed");
					char c = s[pos++];
					if (c == '"')
						return b.ToString();
					if (c != '\\') {
						b.Append(c);
						continue;
					}
					if (AtEnd)
						throw Error(line, "a quoted text is not closed");
					char e = s[pos++];
					switch (e) {
					case '"': b.Append('"'); break;
					case '\\': b.Append('\\'); break;
					case 'n': b.Append('\n'); break;
					case 'r': b.Append('\r'); break;
					case 't': b.Append('\t'); break;
					case 'u':
						int code;
						if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							throw Error(line, "\\u takes four hex digits");
						b.Append((char)code);
						pos += 4;
						break;
					default:
						throw Error(line, "unknown escape \\" + e + " (\\\" \\\\ \\n \\r \\t \\uXXXX)");
					}
				}
			}

			// A bare word or a quoted text.
			public string ReadName(string what)
			{
				SkipBlanks();
				if (!AtEnd && s[pos] == '"')
					return ReadQuoted();
				string w = ReadBare(false);
				if (w.Length == 0)
					throw Error(line, what + " expected");
				return w;
			}

			// Settings up to the end (close '\0') or up to the closing character.
			public List<Item> ReadItems(char close)
			{
				List<Item> items = new List<Item>();
				while (true) {
					SkipBlanks();
					if (close == '\0' ? AtEnd : (!AtEnd && s[pos] == close)) {
						if (close != '\0')
							pos++;
						return items;
					}
					if (AtEnd)
						throw Error(line, "missing " + close);
					string key = ReadBare(false);
					if (key.Length == 0)
						throw Error(line, "unexpected " + s[pos]);
					Item item = new Item();
					item.key = key;
					if (!AtEnd && s[pos] == '=') {
						pos++;
						item.value = ReadValue();
					} else if (!AtEnd && s[pos] == '(') {
						pos++;
						item.args = ReadSeq(')');
					} else {
						throw Error(line, "expected = or ( after " + key);
					}
					items.Add(item);
				}
			}

			private Value ReadValue()
			{
				SkipBlanks();
				if (AtEnd)
					throw Error(line, "a value expected");
				char c = s[pos];
				switch (c) {
				case '"':
					Word q = new Word();
					q.text = ReadQuoted();
					q.quoted = true;
					return q;
				case '(':
				case '[':
					pos++;
					Seq seq = new Seq();
					seq.kind = c;
					seq.items = ReadSeq(c == '(' ? ')' : ']');
					return seq;
				case '{':
					pos++;
					Obj obj = new Obj();
					obj.items = ReadItems('}');
					return obj;
				case '@':
				case '&':
					pos++;
					Ref r = new Ref();
					r.kind = c;
					r.target = !AtEnd && s[pos] == '"' ? ReadQuoted() : ReadBare(true);
					if (c == '@' && r.target.Length == 0)
						throw Error(line, "an asset name expected after @");
					return r;
				}
				string w = ReadBare(true);
				if (w.Length == 0)
					throw Error(line, "unexpected " + c);
				Word word = new Word();
				word.text = w;
				return word;
			}

			private List<Value> ReadSeq(char close)
			{
				List<Value> items = new List<Value>();
				while (true) {
					SkipBlanks();
					if (AtEnd)
						throw Error(line, "missing " + close);
					if (s[pos] == close) {
						pos++;
						return items;
					}
					items.Add(ReadValue());
					SkipBlanks();
					if (!AtEnd && s[pos] == ',')
						pos++;
				}
			}
		}
	}

	// Types deriving from UnityEngine.Object by name ("Name", "Namespace.Name", nested "Outer+Inner"), over
	// the assemblies loaded so far; assemblies loaded later are read on the next miss.
	internal static class TypeIndex
	{
		private static readonly Dictionary<string, Type> byName = new Dictionary<string, Type>();
		private static readonly HashSet<Assembly> read = new HashSet<Assembly>();
		private static readonly object gate = new object();

		public static Type Find(string name)
		{
			lock (gate) {
				Type t;
				if (byName.TryGetValue(name, out t))
					return t;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					if (read.Add(a) && !a.IsDynamic)
						Index(a);
				}
				byName.TryGetValue(name, out t);
				return t;
			}
		}

		private static void Index(Assembly a)
		{
			Type[] types;
			try {
				types = a.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				types = e.Types;
			}
			foreach (Type t in types) {
				if (t == null || t.IsGenericTypeDefinition || !typeof(Object).IsAssignableFrom(t))
					continue;
				if (t.FullName != null && !byName.ContainsKey(t.FullName))
					byName[t.FullName] = t;
				string shortName = ShortName(t);
				if (!byName.ContainsKey(shortName))
					byName[shortName] = t;
			}
		}

		private static string ShortName(Type t)
		{
			return t.DeclaringType == null ? t.Name : ShortName(t.DeclaringType) + "+" + t.Name;
		}
	}
}
