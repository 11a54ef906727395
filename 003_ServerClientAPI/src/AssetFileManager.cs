using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's asset files: the patch files that the server's config lists (SCAPI_Config.PatchFiles)
/// are downloaded, unpacked into the storage folder and recorded in SaveData.Data.patchFileList;
/// GameResourceManager reads them from there before Resources. The first one the scenes hold stays
/// across scene changes.
/// </summary>
public class AssetFileManager : SingletonMonoBehaviour<AssetFileManager>
{
	/// <summary>
	/// The folder of the unpacked files under the storage root.
	/// </summary>
	public static string assetBundlePath = "/AssetBundles";

	// 保存先(内部/外部)の設定キー
	private const string KEY_USE_EXTERNAL = "AssetFileManager.UseExternal";

	private List<DownloadPatchFile> downloadList = new List<DownloadPatchFile>();
	private UnZipThreadManager unzip = null;
	private bool bLoading = false;

	public int DownloadNum { get; private set; }
	public int DownloadedNum { get; private set; }

	void Awake()
	{
		// 最初の1つだけがシーンをまたいで残る
		if (this != AssetFileManager.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The game reads its data through the asset files (the downloaded patches over the shipped
	/// Resources).
	/// </summary>
	public bool UseAssetBundle
	{
		get { return true; }
	}

	/// <summary>
	/// The asset files can be read: no download is writing to them.
	/// </summary>
	public bool AssetBundleReady
	{
		get { return !bLoading; }
	}

	/// <summary>
	/// The storage folder: on Android under the internal files folder, or the external one after
	/// UseExternal; under persistentDataPath elsewhere or where the device gives neither.
	/// </summary>
	public static string GetStoragePath()
	{
		string root = null;
		if (Application.platform == RuntimePlatform.Android)
		{
			root = PlayerPrefs.GetInt(KEY_USE_EXTERNAL, 0) == 1 ? ApplicationPath.externalFilesDir : ApplicationPath.filesDir;
		}
		if (string.IsNullOrEmpty(root))
		{
			root = ApplicationPath.persistentDataPath;
		}
		return root + assetBundlePath;
	}

	public void UseInternal()
	{
		PlayerPrefs.SetInt(KEY_USE_EXTERNAL, 0);
	}

	public void UseExternal()
	{
		PlayerPrefs.SetInt(KEY_USE_EXTERNAL, 1);
	}

	/// <summary>
	/// true when the config lists patch files that have not been downloaded.
	/// </summary>
	public bool NeedDownloadFile()
	{
		SCAPI_Config.UpdatePatchFiles();
		return SCAPI_Config.PatchFiles.Count > 0;
	}

	public bool CheckDownloadFile()
	{
		return NeedDownloadFile();
	}

	/// <summary>
	/// Starts downloading the patch files still missing; false when there are none (or a download
	/// is already running).
	/// </summary>
	public bool DownloadFile()
	{
		if (bLoading || !NeedDownloadFile())
		{
			return false;
		}
		downloadList = new List<DownloadPatchFile>(SCAPI_Config.PatchFiles);
		DownloadNum = downloadList.Count;
		DownloadedNum = 0;
		bLoading = true;
		StartCoroutine(Download());
		return true;
	}

	public void BackGroundDownloadFile()
	{
		DownloadFile();
	}

	public bool IsLoading()
	{
		return bLoading;
	}

	/// <summary>
	/// How far the current file is: 0 while it downloads, then half and up as it is unpacked.
	/// </summary>
	public float Progress()
	{
		return unzip != null ? 0.5f + unzip.Progress * 0.5f : 0f;
	}

	private IEnumerator Download()
	{
		string outFolder = GetStoragePath();
		foreach (DownloadPatchFile patch in downloadList)
		{
			WWW www = new WWW(patch.url);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("download error:" + patch.url + ":" + www.error);
				continue;
			}
			byte[] data = www.bytes;

			bool done = false;
			bool failure = false;
			unzip = gameObject.AddComponent<UnZipThreadManager>();
			unzip.Initialize(data, outFolder, (error) => { failure = error; done = true; });
			while (!done)
			{
				yield return null;
			}
			Destroy(unzip);
			unzip = null;
			if (failure)
			{
				Debug.LogError("unzip error:" + patch.name);
				continue;
			}

			SaveData.Data.patchFileList.Add(patch.name);
			SaveData.Save();
			DownloadedNum++;
		}
		downloadList.Clear();
		bLoading = false;
	}

	/// <summary>
	/// Deletes the unpacked files and forgets the downloaded patches, so they are downloaded again.
	/// </summary>
	public void DeleteData()
	{
		string path = GetStoragePath();
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
		SaveData.Data.patchFileList.Clear();
		SaveData.Save();
	}
}
