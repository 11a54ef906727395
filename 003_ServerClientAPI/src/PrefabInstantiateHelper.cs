/*
 * Spawns the assigned prefab as a child of this object with local scale one and local position
 * zero. The shorter overloads fall back to the origin and the identity rotation.
 */
using UnityEngine;

public class PrefabInstantiateHelper : MonoBehaviour {
	public GameObject	prefab;
	public GameObject	PrefabInstance{get;set;}
	
	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	public void Instantiate(){
		Instantiate(Vector3.zero, Quaternion.identity);
	}
	public void Instantiate(Vector3 v){
		Instantiate(v, Quaternion.identity);
	}
	public void Instantiate(Quaternion q){
		Instantiate(Vector3.zero, q);
	}
	public void Instantiate(Vector3 v, Quaternion q){
		// Each call overwrites PrefabInstance, and earlier instances stay in the scene.
		PrefabInstance = Instantiate(prefab, v, q) as GameObject;
		PrefabInstance.transform.parent = transform;
		PrefabInstance.transform.localScale = Vector3.one;
		// The position argument is overridden here, so only the rotation passed in still affects
		// the result.
		PrefabInstance.transform.localPosition = Vector3.zero;
	}
}
