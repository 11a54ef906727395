/*
 * Maps a team index to its popup button label text, or null beyond the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class MegamiTeamPopup : MonoBehaviour
{
    [SerializeField]
    private List<UILabel> _btnTextList;

    public string GetBtnText(int index){
        if(_btnTextList.Count > index){
            return _btnTextList[index].text;
        }
        return null;
    }
}
