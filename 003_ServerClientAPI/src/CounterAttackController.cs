/*
 * Tracks a non-negative turn count shown on a UI label, and drives the counter-attack Animator
 * through triggers and a bool. PlayEnd stores a callback that AnimationEnded later runs, so
 * PlayEnd must come before that animation event. Tapping opens the counter trap popup.
 */
using System;
using UnityEngine;

public class CounterAttackController : MonoBehaviour
{
    public int TurnCount { private set; get; }

    [SerializeField]
    private UILabel count;

    private Animator animator;
    private Animator myAnimator {
        get {
            // Fetched once on first use and cached in animator.
            return animator ?? (animator = GetComponent<Animator>());
        }
    }

    private Action OnAnimationEnded;

    public void SetCount(int count)
    {
        if(TurnCount == count)
        {
            return;
        }

        // Negative values are clamped to zero, so AddTurn on a count of 0 asks for -1 and the
        // label still reads 0.
        count = count < 0 ? 0 : count;

        TurnCount = count;
        this.count.text = count.ToString();
    }

    public void AddTurn(int addTurnCount = 1)
    {
        SetCount(TurnCount - addTurnCount);
    }

    public bool IsTurnZero()
    {
        return TurnCount <= 0;
    }

    // アニメーションイベント
    public void PlayStart()
    {
        myAnimator.SetTrigger("start");
    }

    public void PlayEnd(Action action)
    {
        if (myAnimator != null)
        {
            myAnimator.SetTrigger("end");
        }
        OnAnimationEnded = action;
    }

    public void PlayExec()
    {
        myAnimator.SetBool("isAttacking", true);
    }

    public void EndExec()
    {
        myAnimator.SetBool("isAttacking", false);
    }

    public void AnimationEnded()
    {
        OnAnimationEnded.Exec();
    }

    // ボタンイベント
    public void OnTapEvent()
    {
        var gameField = GameFieldObject.Instance;
        if (gameField == null)
        {
            return;
        }
        gameField.OpenTrapPopup(TrapUtil.TRAP_TYPE.Counter);
    }
}
