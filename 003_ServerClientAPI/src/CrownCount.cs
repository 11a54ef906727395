/*
 * Shows the given text on the label for the current crown count.
 */
using UnityEngine;

/// <summary>
/// 現在の王冠数を表示するクラス
/// </summary>
public class CrownCount : MonoBehaviour
{
	[SerializeField] private UILabel m_currentCrownCount;


	public void Setup(string text)
    {
		m_currentCrownCount.text = text;
    }
}
