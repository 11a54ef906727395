using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's loader for art, prefabs, sound and data files. A file unpacked from a downloaded patch
/// (in AssetFileManager's storage folder) is used first; otherwise the one that ships in Resources.
/// Loads finish on the next frame and then call their callback; a loaded asset stays until Release.
/// </summary>
public class GameResourceManager : Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>
{
	private Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
	private HashSet<string> loading = new HashSet<string>();

	/// <summary>
	/// The path of a patch file of this name (any extension), or null.
	/// </summary>
	private static string StorageFile(string name, string ext = ".*")
	{
		string dir = AssetFileManager.GetStoragePath();
		if (string.IsNullOrEmpty(name) || !Directory.Exists(dir))
		{
			return null;
		}
		string[] files = Directory.GetFiles(dir, Path.GetFileName(name) + ext);
		return files.Length > 0 ? files[0] : null;
	}

	public bool ExistsDataFile(string name)
	{
		return StorageFile(name) != null;
	}

	public bool IsLoaded(string name)
	{
		return name != null && assets.ContainsKey(name);
	}

	public bool IsLoading(string name)
	{
		return name != null && loading.Contains(name);
	}

	/// <summary>
	/// Loads the asset now: from the patch files, else from Resources (where a missing one is a
	/// blank placeholder).
	/// </summary>
	private T Load<T>(string name) where T : UnityEngine.Object
	{
		UnityEngine.Object asset;
		if (assets.TryGetValue(name, out asset) && asset is T)
		{
			return (T)asset;
		}
		T loaded = null;
		string file = StorageFile(name);
		if (file != null)
		{
			if (typeof(T) == typeof(Texture) || typeof(T) == typeof(Texture2D))
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(file));
				tex.name = name;
				loaded = tex as T;
			}
			else if (typeof(T) == typeof(TextAsset))
			{
				loaded = new TextAsset(File.ReadAllText(file)) as T;
			}
		}
		if (loaded == null)
		{
			loaded = Resources.Load<T>(name);
		}
		assets[name] = loaded;
		return loaded;
	}

	private void LoadAsync<T>(string name, Action callback) where T : UnityEngine.Object
	{
		if (IsLoaded(name))
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		StartCoroutine(LoadWait<T>(name, callback));
	}

	private IEnumerator LoadWait<T>(string name, Action callback) where T : UnityEngine.Object
	{
		loading.Add(name);
		yield return null;
		Load<T>(name);
		loading.Remove(name);
		if (callback != null)
		{
			callback();
		}
	}

	public void LoadTexture(string name, Action callback)
	{
		LoadAsync<Texture2D>(name, callback);
	}

	public Texture Texture(string name)
	{
		return Load<Texture2D>(name);
	}

	/// <summary>
	/// Puts the texture on the UITexture at tag under obj (obj itself when tag is null).
	/// </summary>
	public void Texture(GameObject obj, string tag, string name)
	{
		Transform target = tag != null ? obj.transform.Find(tag) : obj.transform;
		UITexture widget = target != null ? target.GetComponent<UITexture>() : null;
		if (widget != null)
		{
			widget.mainTexture = Texture(name);
		}
	}

	public void LoadSprite(string name, Action callback)
	{
		LoadAsync<Sprite>(name, callback);
	}

	public Sprite Sprite(string name)
	{
		return Load<Sprite>(name);
	}

	public void LoadPrefab(string name, Action callback)
	{
		LoadAsync<GameObject>(name, callback);
	}

	public GameObject Prefab(string name)
	{
		return Load<GameObject>(name);
	}

	public T LoadAsset<T>(string name) where T : UnityEngine.Object
	{
		return Load<T>(name);
	}

	/// <summary>
	/// The text of the XML data file name (dir/name in Resources); empty when there is none.
	/// </summary>
	public string LoadXML(string name, string dir)
	{
		string file = StorageFile(name, ".xml");
		if (file != null)
		{
			return File.ReadAllText(file);
		}
		TextAsset text = Resources.Load<TextAsset>(string.IsNullOrEmpty(dir) ? name : dir + "/" + name);
		return text != null ? text.text : string.Empty;
	}

	public AudioClip LoadAudio(string name)
	{
		return Load<AudioClip>(name);
	}

	public IEnumerator LoadAudioAsync(string name, Action<AudioClip> callback)
	{
		loading.Add(name);
		yield return null;
		AudioClip clip = Load<AudioClip>(name);
		loading.Remove(name);
		callback(clip);
	}

	public void Release(string name)
	{
		if (name != null)
		{
			assets.Remove(name);
		}
	}

	public void ReleaseAll()
	{
		assets.Clear();
	}
}
