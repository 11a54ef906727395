/*
 * Fills the trap help panel's title and text labels from the trap data for a type, then reports
 * the end once a left mouse button release is seen. SetBlockInfo rearms the panel.
 */
using UnityEngine;

/// <summary>
/// 盤面の仕掛けの説明パネル(INGame/popup_window_trap_root)。タップで閉じる。
/// </summary>
public class BlockPanelObject : MonoBehaviour
{
	bool end;

	public void SetBlockInfo(TrapUtil.TRAP_TYPE type)
	{
		GemStatusData.TrapInfo info;
		// An unknown type leaves the labels unchanged but still resets end.
		if (SingletonMonoBehaviour<RootController>.Instance.gemStatusData.TrapSets.TryGetValue(type, out info)) {
			MenuUtil.LabelText(gameObject, "title", info.title);
			MenuUtil.LabelText(gameObject, "text", info.text);
		}
		end = false;
	}

	void Update()
	{
		// A release anywhere on the screen closes the panel.
		if (Input.GetMouseButtonUp(0)) {
			end = true;
		}
	}

	public bool IsEnd()
	{
		return end;
	}
}
