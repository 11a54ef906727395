/*
 * Coroutine yield instruction that keeps waiting while the animator layer stays in the state that
 * was current at construction and has not reached normalizedTime 1.
 */
using UnityEngine;

public class WaitForAnimation : CustomYieldInstruction 
{
	private int m_layerNo;
	private Animator m_animator;
	private int m_lastStateHash;

	public WaitForAnimation(Animator animator, int layerNo = 0)
	{
		Init(animator, layerNo, animator.GetCurrentAnimatorStateInfo(layerNo).fullPathHash);
	}

	private void Init(Animator animator, int layerNo, int hash)
	{
		m_layerNo = layerNo;
		m_animator = animator;
		m_lastStateHash = hash;
	} 

	public override bool keepWaiting
	{
		get
		{
			AnimatorStateInfo currentStateInfo = m_animator.GetCurrentAnimatorStateInfo(m_layerNo);

			// A state change ends the wait, even if the first state never finished.
			if( currentStateInfo.fullPathHash != m_lastStateHash )
				return false;

			if( currentStateInfo.normalizedTime >= 1.0f )
				return false;

			return true;
		}
	}
}
