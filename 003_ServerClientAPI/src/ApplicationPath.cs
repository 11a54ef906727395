/*
 * Resolves app storage directories: the four Android directories are fetched through JNI on first
 * access and kept in static fields, while the other properties pass straight through to Unity's
 * Application paths. PersistentPathPreferInternal picks between the internal files directory and
 * persistentDataPath for a relative path.
 */
using System;
using UnityEngine;

public static class ApplicationPath
{
	private static string _filesDir;
	private static string _cacheDir;
	private static string _externalFilesDir;
	private static string _externalCacheDir;
	
	public static string filesDir {
		get {
			cache ();
			return _filesDir;
		}
	}

	public static string cacheDir {
		get {
			cache ();
			return _cacheDir;
		}
	}
	
	public static string externalFilesDir {
		get {
			cache ();
			return _externalFilesDir;
		}
	}
	
	public static string externalCacheDir {
		get {
			cache ();
			return _externalCacheDir;
		}
	}

	public static string dataPath {
		get {
			return Application.dataPath;
		}
	}

	public static string persistentDataPath {
		get {
			return Application.persistentDataPath;
		}
	}

	public static string temporaryCachePath {
		get {
			return Application.temporaryCachePath;
		}
	}

	public static string streamingAssetsPath {
		get {
			return Application.streamingAssetsPath;
		}
	}
	
	/// <summary>
	/// path is appended as is, so it must carry its own leading separator. The internal path wins
	/// if it exists or if neither exists; the persistentDataPath one is returned only when it alone
	/// exists, such as a file found only there.
	/// </summary>
	public static string PersistentPathPreferInternal(string path){
		if(String.IsNullOrEmpty(filesDir)){
			return Application.persistentDataPath + path;
		}
		var preferInternalPath = filesDir + path;
		var legacyPersistentPath = Application.persistentDataPath + path;
		if(System.IO.File.Exists(preferInternalPath) || System.IO.Directory.Exists(preferInternalPath)
		   || !System.IO.File.Exists(legacyPersistentPath) && !System.IO.Directory.Exists(legacyPersistentPath))
		{
			return preferInternalPath;
		}else{
			return legacyPersistentPath;
		}
	}
	
	private static bool _cached = false;
	
	private static void cache()
	{
		if(_cached == true)
		{	
			return;
		}
		
		// Set before the JNI calls, so a call that throws is not retried and the fields not yet
		// filled stay null.
		_cached = true;
		
		using( var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer") )
		{
			using( var activity = player.GetStatic<AndroidJavaObject>("currentActivity") )
			{
				
				using( var filesDir = activity.Call<AndroidJavaObject>("getFilesDir") )
				{
					_filesDir = filesDir.Call<string>("getCanonicalPath");
				}
				
				using( var cacheDir = activity.Call<AndroidJavaObject>("getCacheDir") )
				{
					_cacheDir = cacheDir.Call<string>("getCanonicalPath");
				}

				// getExternalFilesDir takes a type argument; null asks for the root of the app's
				// external files directory.
				using( var externalFilesDir = activity.Call<AndroidJavaObject>("getExternalFilesDir", null) )
				{
					_externalFilesDir = externalFilesDir.Call<string>("getCanonicalPath");
				}
				
				using( var externalCacheDir = activity.Call<AndroidJavaObject>("getExternalCacheDir") )
				{
					_externalCacheDir = externalCacheDir.Call<string>("getCanonicalPath");
				}
			}
		}
	}
}
