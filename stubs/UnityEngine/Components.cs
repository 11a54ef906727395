// Stands in for the Unity engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// No controller runs here: parameters are kept, and Play starts a state whose normalizedTime
	// counts up over EngineHost.AnimationStateLength seconds. A host standing in for a controller
	// listens to EngineHost.AnimatorParameterSet and calls Play.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		int fullHash;
		float stateStart;
		public float speed { get; set; } = 1f;

		// FNV-1a over the UTF-8 bytes: the same name gives the same hash in every run.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
			hashNames[(int)h] = name;
			return (int)h;
		}
		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
		static string Name(int id) { return hashNames.TryGetValue(id, out var n) ? n : id.ToString(); }
		public void SetBool(int id, bool value) { SetBool(Name(id), value); }
		public bool GetBool(int id) { return GetBool(Name(id)); }
		public void SetInteger(int id, int value) { SetInteger(Name(id), value); }
		public void SetTrigger(int id) { SetTrigger(Name(id)); }
		void Set(string name, object value) { parameters[name] = value; EngineHost.AnimatorSet(this, name); }
		public void SetBool(string name, bool value) { Set(name, value); }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
		public void SetInteger(string name, int value) { Set(name, value); }
		public void SetTrigger(string name) { Set(name, true); }
		// A state named without its layer is taken in "Base Layer".
		public void Play(string stateName)
		{
			fullHash = StringToHash(stateName.Contains('.') ? stateName : "Base Layer." + stateName);
			stateStart = Time.time;
		}
		/// <summary>
		/// The layerIndex argument is ignored here, so every layer reports the one state that Play
		/// last set; Unity answers for the layer asked.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float len = EngineHost.AnimationStateLength;
			return new AnimatorStateInfo { fullPathHash = fullHash, normalizedTime = len <= 0f ? 1f : (Time.time - stateStart) * speed / len };
		}
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public int nameHash { get { return fullPathHash; } }
		public float normalizedTime { get; internal set; }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		// Hermite between keys, by their tangents; clamped outside the first and last key.
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			var last = keys[keys.Length - 1];
			if (time >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return last.value;
		}
	}

	// Particles are not drawn; the system keeps its colour and play state, playing for its duration.
	public class ParticleSystem : Component
	{
		bool playing, paused;
		float startTime, pausedAt;
		internal float duration = 5f;
		internal bool loop = true;
		public Color startColor { get; set; } = Color.white;
		public float time { get { return playing ? Time.time - startTime : 0f; } set { startTime = Time.time - value; } }
		public bool isPlaying { get { return playing && (loop || time < duration); } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !isPlaying; } }
		public void Play()
		{
			if (!isPlaying) startTime = Time.time - (paused ? pausedAt : 0f);
			playing = true;
			paused = false;
			foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this && !c.isPlaying) { c.startTime = Time.time; c.playing = true; c.paused = false; }
		}
		public void Stop() { foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) c.playing = c.paused = false; }
		public void Pause() { foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c.isPlaying) { c.pausedAt = c.time; c.playing = false; c.paused = true; } }
		/// <summary>
		/// Does nothing in this stub: no particles appear and the play state is untouched. Unity
		/// spawns count particles at once.
		/// </summary>
		public void Emit(int count) { }
		public bool IsAlive()
		{
			foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c.isPlaying) return true;
			return false;
		}
	}

	// Draws nothing; keeps its settings and answers the screen maths.
	public class Camera : Behaviour
	{
		public static Camera main { get { foreach (Camera c in FindObjectsOfType(typeof(Camera))) if (c.tag == "MainCamera") return c; return null; } }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		/// <summary>
		/// Takes the ratio of the whole screen and ignores rect; Unity works it out from the
		/// camera's own viewport rect in pixels.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			return transform.TransformPoint(new Vector3((p.x / Screen.width * 2f - 1f) * w, (p.y / Screen.height * 2f - 1f) * h, p.z));
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var l = transform.InverseTransformPoint(p);
			float h = orthographicSize, w = h * aspect;
			return new Vector3((l.x / w + 1f) / 2f * Screen.width, (l.y / h + 1f) / 2f * Screen.height, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
	}

	// Plays no sound: keeps its settings; time runs on the clock while playing.
	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float startTime, pausedAt;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time
		{
			get
			{
				if (!playing) return 0f;
				float t = (paused ? pausedAt : Time.unscaledTime) - startTime;
				float len = clip != null ? clip.length : 0f;
				return loop && len > 0f ? t % len : Mathf.Min(t, len);
			}
			set { startTime = Time.unscaledTime - value; }
		}
		public bool isPlaying
		{
			get { return playing && !paused && (loop || (Time.unscaledTime - startTime) < (clip != null ? clip.length : 0f)); }
		}
		public void Play() { playing = true; paused = false; startTime = Time.unscaledTime; }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.unscaledTime; } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}
	[Serializable]
	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}
	public static class GUI
	{
		/// <summary>
		/// Draws nothing here; Unity draws the text with the given style when called inside OnGUI.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { }
	}
}
