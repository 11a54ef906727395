/*
 * Loads a GameObject from a Resources path on first access, through either the property or the
 * implicit conversion, and returns the cached object afterwards.
 */
using UnityEngine;

//åˆå›ã ã‘ãƒªã‚½ãƒ¼ã‚¹ã‚’èª­ã¿è¾¼ã¿ã€ä»¥é™ãã®ãƒªã‚½ãƒ¼ã‚¹ã‚’ä½¿ã„ã¾ã‚ã—ã¾ãƒ¼ã™
public class LazyLoadedGameObject
{
	private readonly string path;
	private GameObject obj = null;

	public LazyLoadedGameObject(string resourcesPath)
	{
		path = resourcesPath;
	}

	public GameObject GameObject
	{
		get { return LazyLoad (); }
	}

	private GameObject LazyLoad()
	{
		// A failed load leaves obj null, so the next access calls Resources.Load again.
		if (obj == null) {
			obj = Resources.Load (path) as GameObject;
		}
		
		return obj;
	}

	public static implicit operator GameObject(LazyLoadedGameObject l_obj)
	{
		return l_obj.GameObject;
	}
}
