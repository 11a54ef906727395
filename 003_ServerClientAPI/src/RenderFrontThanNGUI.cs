/*
 * On Start, sets the render queue of this object's material and of each direct child's material to
 * rQueue. Grandchildren are untouched, and every direct child must have a Renderer.
 */
using UnityEngine;


public class RenderFrontThanNGUI : MonoBehaviour {

	//最後にアタッチしたオブジェクトのレンダリング順を4000に
	//子オブジェクトも同時に変更
	//マスクで縁取りする立ち絵を表示するのに利用

    [SerializeField]
    private int rQueue = 4000;

	// Use this for initialization
	void Start () {
        this.GetComponent<Renderer>().material.renderQueue = rQueue;
        Transform thisTransform = this.transform;
        for(int i = 0; i < thisTransform.childCount; i++)
        {
            thisTransform.GetChild(i).gameObject.GetComponent<Renderer>().material.renderQueue = rQueue;
        }
	}
}
