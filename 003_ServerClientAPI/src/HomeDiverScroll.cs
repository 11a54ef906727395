/*
 * Builds the home diver carousel: one HomeDiver child per list entry, each wired to the scroll
 * view's drag start and the centering finish, plus one onCenter handler that notifies whichever
 * card becomes centered.
 */
using UnityEngine;
using System.Collections.Generic;

public class HomeDiverScroll : MonoBehaviour
{
	[SerializeField]
	private GameObject homeDiverPrefab;
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UICenterOnChild centerOnChild;
	[SerializeField]
	private GameObject scrollParent;

	public void Initialize(List<DiversData.DiverData> diverList)
	{
		foreach (var diverData in diverList)
        {
			GameObject child = NGUITools.AddChild(scrollParent, homeDiverPrefab);
			HomeDiver homeDiver = child.GetComponent<HomeDiver>();
			homeDiver.SetDiver(diverData);

			// 中央にいない状態に初期化する
			homeDiver.OnDragEnd();

			// 子要素にドラッグの通知を送る
			scrollView.onDragStarted += homeDiver.OnDragStart;
			centerOnChild.onFinished += homeDiver.OnDragEnd;
		}

		// コールバックを登録する
		centerOnChild.onCenter += (o) => {
			o.GetComponent<HomeDiver>().OnCenter();
		};
	}

	public void Finish()
	{
		// Requires centerOnChild to have a centered object.
		centerOnChild.centeredObject.GetComponent<HomeDiver>().OnFinish();
	}
}
