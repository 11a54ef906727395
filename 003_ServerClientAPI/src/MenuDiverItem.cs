/*
 * Toggles a menu entry's sale and new badges; the private setters are reached by name through
 * SendMessage.
 */
using UnityEngine;

public class MenuDiverItem : MonoBehaviour {

    [SerializeField]
    private GameObject	saleObj = null;

    [SerializeField]
    private GameObject	newObj = null;

    private void setSale(bool flag)
    {
        saleObj.SetActive(flag);
    }

    private void setNew(bool flag)
    {
        newObj.SetActive(flag);
    }
}
