// Stands in for the Unity engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		internal static void Reset() { loaded.Clear(); EngineHost.ResourceAssets.Clear(); }

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		static Object Load(string path, Type type)
		{
			string key = path + "|" + type;
			if (loaded.TryGetValue(key, out var o) && !Object.IsNull(o)) return o;
			// When EngineHost.LoadResource gives null, this stub returns a blank placeholder named
			// after the file instead of null as in Unity: a GameObject (the type when none is
			// asked), a component on one, or a new asset; only a component type that can't be
			// added, or an asset type that is abstract or has no parameterless constructor, gives
			// null, except Texture, which becomes a Texture2D.
			o = EngineHost.LoadResource(path, type) ?? Blank(type ?? typeof(GameObject), Path.GetFileName(path));
			loaded[key] = o;
			return o;
		}
		/// <summary>
		/// The request is done at once with the asset already loaded, where Unity's may finish
		/// frames later.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path), isDone = true }; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		static Object Blank(Type type, string name)
		{
			if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object)) return EngineHost.AssetPlaceholder(name);
			if (typeof(Component).IsAssignableFrom(type))
				return EngineHost.CanAdd(type) || type == typeof(Transform) ? EngineHost.AssetPlaceholder(name).GetComponent(type) : null;
			return BlankAsset(type, name);
		}

		internal static Object BlankAsset(Type type, string name)
		{
			if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
			{
				if (type == typeof(Texture)) type = typeof(Texture2D);
				else return null;
			}
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return EngineHost.FillAsset(o);
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object { }

	// Unity's serializer rules: public and [SerializeField] fields (no properties, no
	// dictionaries), nested [Serializable] classes, arrays and List<T>, enums as numbers.
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			using (var ms = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					WriteObject(w, obj, 0);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			var o = Activator.CreateInstance(type, true);
			using (var doc = JsonDocument.Parse(json)) ReadInto(doc.RootElement, o, 0);
			return o;
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json)) return;
			using (var doc = JsonDocument.Parse(json)) ReadInto(doc.RootElement, objectToOverwrite, 0);
		}

		static IEnumerable<System.Reflection.FieldInfo> Fields(Type t) { return EngineHost.SerializedFields(t); }
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsNested(Type t) { return !t.IsPrimitive && !t.IsEnum && t.Namespace?.StartsWith("System") != true && t != typeof(string) && t != typeof(decimal) && (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false)) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t); }
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType()) && !t.GetElementType().IsArray;
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsNested(t);
		}

		static void WriteObject(Utf8JsonWriter w, object o, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Fields(o.GetType()))
			{
				if (!Serializable(f.FieldType)) continue;
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(o), f.FieldType, depth);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t == typeof(char)) w.WriteNumberValue((char)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", v is Object u && u ? u.instanceId : 0); w.WriteEndObject(); }
			else if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var x in (System.Collections.IEnumerable)v) WriteValue(w, x, et, depth + 1);
				w.WriteEndArray();
			}
			else if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); }
			else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
		}

		static void ReadInto(JsonElement e, object o, int depth)
		{
			if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
			foreach (var f in Fields(o.GetType()))
			{
				if (!Serializable(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType) || !e.TryGetProperty(f.Name, out var v)) continue;
				f.SetValue(o, Read(v, f.FieldType, f.GetValue(o), depth));
			}
		}

		static object Read(JsonElement v, Type t, object current, int depth)
		{
			if (t == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? "" : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (t.IsPrimitive || t.IsEnum)
			{
				double d = 0;
				if (v.ValueKind == JsonValueKind.Number) d = v.GetDouble();
				else if (v.ValueKind == JsonValueKind.String) double.TryParse(v.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d);
				if (t.IsEnum) return Enum.ToObject(t, (long)d);
				if (t == typeof(long) && v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long l)) return l;
				if (t == typeof(ulong) && v.ValueKind == JsonValueKind.Number && v.TryGetUInt64(out ulong ul)) return ul;
				if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(d, t);
				return Convert.ChangeType(Math.Truncate(d), t);
			}
			if (t.IsArray || IsList(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = new List<object>();
				if (v.ValueKind == JsonValueKind.Array)
					foreach (var x in v.EnumerateArray()) items.Add(Read(x, et, null, depth + 1));
				if (t.IsArray)
				{
					var a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (var x in items) list.Add(x);
				return list;
			}
			var o = current ?? Activator.CreateInstance(t, true);
			if (v.ValueKind == JsonValueKind.Object && depth <= 10) ReadInto(v, o, depth + 1);
			return o;
		}
	}

	public enum TextureFormat { ARGB32 = 5 }

	public class Texture : Object
	{
		protected int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	public class Texture2D : Texture
	{
		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { w = width; h = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		// Reads the size from a PNG header; other data leaves the size as it was.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			// Any non-empty data answers true, where Unity decodes PNG or JPG pixels and returns
			// false for data it can't read.
			return true;
		}
		/// <summary>
		/// Apply does nothing, where Unity uploads the pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
	}

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Find always gives a new shader, never null, where Unity returns null for a name it
		/// doesn't know.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		internal Material() : this((Shader)null) { }
		public Material(Shader shader) { name = shader?.name ?? ""; }
		public Material(Material source)
		{
			name = source.name; renderQueue = source.renderQueue; mainTexture = source.mainTexture;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}
		public int renderQueue { get; set; } = 3000;
		public Texture mainTexture { get; set; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; if (name == "_MainTex") mainTexture = value; }
	}

	public enum MeshTopology { Triangles = 0 }

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		internal int[] indices = new int[0];
		/// <summary>
		/// Topology and submesh are ignored; the indices replace any set before.
		/// </summary>
		public void SetIndices(int[] indices, MeshTopology topology, int submesh) { this.indices = indices; }
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; indices = new int[0]; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		Material mat;
		public Material material { get { return mat ?? (mat = new Material(Shader.Find("Standard"))); } set { mat = value; } }
	}
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class BoxCollider : Component
	{
		public bool enabled { get; set; } = true;
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
}
