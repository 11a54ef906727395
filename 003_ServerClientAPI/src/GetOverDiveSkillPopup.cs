/*
 * Builds the list of unlocked over dive skills. Initialize clones the hidden skill prefab into a
 * table once for each id found in the skill dictionary, toggles the custom skill section, and
 * moves the fixed elements to the end of the table in a set order. The button is then bound to the
 * optional callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GetOverDiveSkillPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject skillPrefab;

    [SerializeField]
    private GameObject releaseODSkillTitleGameObject;

    [SerializeField]
    private GameObject relaseCustomODSkillTitleGameObject;

    [SerializeField]
    private GameObject line;

    [SerializeField]
    private UITable parentUITable;

    [SerializeField]
    private UIButton button;

    [SerializeField]
    private GameObject releaseMessage;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private Transform foot;

    [SerializeField]
    private Transform buttonObject;

    public void Initialize(List<int> odSkillList, bool isCustomSkillRelease, Action callback = null)
    {
        Dictionary<int, OverDiveSkillData> dictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
        // The template stays inactive so that only the activated clones are shown.
        skillPrefab.SetActive(false);
        foreach (int id in odSkillList)
        {
            // Ids missing from the dictionary are skipped, so they produce neither a row nor a
            // position shift.
            if (dictionary.ContainsKey(id))
            {
                GameObject OverDiveSkill = NGUITools.AddChild(parentUITable.gameObject, skillPrefab);
                OverDiveSkill.SetActive(true);
                UIViewOverDiveSkill skill = OverDiveSkill.GetComponent<UIViewOverDiveSkill>();
                skill.Setup(dictionary[id]);
                // Each added row shifts the table up by 46 units; for example, three known ids
                // move it 138 units higher.
                parentUITable.transform.localPosition = new Vector3(parentUITable.transform.localPosition.x, parentUITable.transform.localPosition.y + 46, parentUITable.transform.localPosition.z);
            }
        }

        // The divider shows only when the custom section is on and at least one id was passed in.
        // It counts the ids passed, not the rows created.
        line.SetActive(isCustomSkillRelease && odSkillList.Count > 0);
        // These SetAsLastSibling calls run in sequence, leaving the line, custom title, message,
        // button and footer after the skill rows in that order.
        line.transform.SetAsLastSibling();
        relaseCustomODSkillTitleGameObject.SetActive(isCustomSkillRelease);
        relaseCustomODSkillTitleGameObject.transform.SetAsLastSibling();
        releaseMessage.SetActive(isCustomSkillRelease);
        releaseMessage.transform.SetAsLastSibling();
        buttonObject.SetAsLastSibling();
        foot.SetAsLastSibling();

        SetButtonCallback(callback);
    }

    public void SetButtonCallback(Action callback)
    {
        // A null callback leaves the button's current onClick unchanged; otherwise
        // EventDelegate.Set replaces the existing handlers rather than adding to them.
        if(callback != null)
        {
            EventDelegate.Set(button.onClick, new EventDelegate.Callback(callback.Invoke));
        }
    }
}
