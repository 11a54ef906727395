/*
 * Finds the T instance with FindObjectOfType on first Instance access and caches it. The cache is
 * cleared when that object is destroyed.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
  private static T instance;

  public static T Instance
  {
    get
    {

      if (instance == null)
      {
        instance = (T) FindObjectOfType(typeof(T));
      }

      return instance;
    }
  }

  protected virtual void OnDestroy()
  {
    if (instance == this)
      instance = null;
  }
}
