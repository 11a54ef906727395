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
		int fullHash, shortHash;
		float stateStart;
		public float speed { get; set; } = 1f;

		// FNV-1a over the UTF-8 bytes: the same name gives the same hash in every run.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
			return (int)h;
		}
		void Set(string name, object value) { parameters[name] = value; EngineHost.AnimatorSet(this, name); }
		public void SetBool(string name, bool value) { Set(name, value); }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
		public void SetTrigger(string name) { Set(name, true); }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		// A name without a layer is taken in "Base Layer".
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			int dot = stateName.LastIndexOf('.');
			fullHash = StringToHash(dot < 0 ? "Base Layer." + stateName : stateName);
			shortHash = StringToHash(dot < 0 ? stateName : stateName.Substring(dot + 1));
			stateStart = Time.time - normalizedTime * EngineHost.AnimationStateLength;
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float len = EngineHost.AnimationStateLength;
			return new AnimatorStateInfo { fullPathHash = fullHash, shortNameHash = shortHash, length = len, normalizedTime = len <= 0f ? 1f : (Time.time - stateStart) * speed / len };
		}
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public int nameHash { get { return fullPathHash; } }
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == fullPathHash || h == shortNameHash; }
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length { get { return keys.Length; } }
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
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
	}

	// Particles are not drawn; the system keeps its settings and play state.
	public class ParticleSystem : Component
	{
		bool playing, paused;
		float startTime;
		public Color startColor { get; set; } = Color.white;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float time { get { return playing ? (Time.time - startTime) : 0f; } set { startTime = Time.time - value; } }
		public bool isPlaying { get { return playing && !paused && (loop || time < duration); } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !isPlaying && !paused; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			if (!playing || !isPlaying) startTime = Time.time;
			playing = true; paused = false;
			if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			playing = false; paused = false;
			if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this) c.Stop(false);
		}
		public void Pause() { paused = true; }
		public void Clear() { }
		public void Emit(int count) { }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			if (isPlaying) return true;
			if (withChildren) foreach (var c in GetComponentsInChildren<ParticleSystem>(true)) if (c != this && c.isPlaying) return true;
			return false;
		}
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	// Draws nothing; keeps its settings and answers the screen maths.
	public class Camera : Behaviour
	{
		public static Camera main { get { foreach (var c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; } }
		public static Camera[] allCameras { get { return Array.ConvertAll(FindObjectsOfType(typeof(Camera)), o => (Camera)o); } }
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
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
		public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
	}

	// Plays no sound: keeps its settings; time runs on the clock while playing.
	public class AudioSource : Behaviour
	{
		bool playing, paused;
		float startTime, pausedAt;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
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
		public void UnPause() { if (paused) { startTime += Time.unscaledTime - pausedAt; paused = false; } }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}
	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}
	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}
}
