/*
 * Toggles a no-cooperator notice against a ticker. It also clones the next button under a given
 * parent as a single "without cooperator" button, destroying any earlier clone first.
 */
using UnityEngine;

public class BriefingFriendSelect : MonoBehaviour
{
    public GameObject objNoCoop;
    public ButtonObject btnNext;

    [SerializeField]
    private GameObject tickerGameObject;
    
    public GameObject btnWithoutCoop;
    
    public void showNoCooperator(bool flag){
        if (null != objNoCoop)
        {
            objNoCoop.SetActive(flag);
        }


        if (null != btnWithoutCoop)
        {
            DestroyImmediate(btnWithoutCoop);
        }

        // The ticker shows only while the notice is hidden.
        tickerGameObject.SetActive(!flag);

    }

    public void MakeNoCooperator(GameObject parent, Vector3 pos){

        if (null != btnWithoutCoop)
        {
            DestroyImmediate(btnWithoutCoop);
        }


        btnWithoutCoop = NGUITools.AddChild(parent, btnNext.gameObject);
        btnWithoutCoop.transform.localPosition = pos;

    }
}
