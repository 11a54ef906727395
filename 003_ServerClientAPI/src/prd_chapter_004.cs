/*
 * Holds a typewriter label, its TypewriterEffectEx and a fixed label; Reset passes new text to the
 * typewriter and then fires the animator's reset trigger.
 */
using UnityEngine;

public class prd_chapter_004 : global::UnityEngine.MonoBehaviour
{
    //使用しているコンポーネント
    [SerializeField]
    private global::UILabel typewriterLabel;

    [SerializeField]
    private global::TypewriterEffectEx typewriter;

    [SerializeField]
    private global::UILabel fixedLabel;

    //使用しているEvent

    //パラメータ

    //作成した関数グループ
    #region UI Event

    #endregion

    #region GameLogic

    public void Reset(string text)
    {
        typewriter.Reset(text);
        animator.SetTrigger("reset");
    }

    #endregion

    [SerializeField]
    private global::UnityEngine.Animator animator;
}
