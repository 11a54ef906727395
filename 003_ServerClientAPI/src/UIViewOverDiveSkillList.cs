/*
 * Lists one diver's over-dive skills in a table, with an optional face icon and separator that
 * follow the table's layout. Awake hides the row template and hooks the table's reposition, so
 * that the face icon moves to the content's vertical centre and the separator to its bottom edge.
 * It also adds a hidden face icon from a prefab shared by all instances. Setup stores the skills
 * and diver id, and Apply then fills or hides pooled rows, fills the face icon and requests a
 * reposition. A separate tooltip view is shown and hidden with an alpha tween.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using System.Collections.Generic;


public class UIViewOverDiveSkillList : MonoBehaviour
{
	[SerializeField] protected UIViewOverDiveSkill prefab;
	[FormerlySerializedAs("description"), SerializeField]
	protected UIViewOverDiveSkill tooltip;
    public UITable table;
	[SerializeField] protected GameObject faceIconAnchor;
	[SerializeField] protected Transform separator;
	protected FaceIconSimpleObject faceIcon;
	/// <summary>
	/// This prefab is static, so it is loaded once and shared by every instance.
	/// </summary>
	static GameObject faceIconPrefab;

	public int diverId;

	public List<OverDiveSkillData> data;

	public List<UIViewOverDiveSkill> list = new List<UIViewOverDiveSkill>();

	void Awake()
	{
		prefab.gameObject.SetActive(false);

		table.onReposition = () =>
		{
			// The bounds are in the table's local space, so the table's local y is added. For
			// example, a centre of -40 with the table at y 100 puts the anchor at y 60.
			var bounds = NGUIMath.CalculateRelativeWidgetBounds(table.transform, false);

			if(faceIconAnchor)
			{
				var p = faceIconAnchor.transform.localPosition;
				p.y = bounds.center.y + table.transform.localPosition.y;
				faceIconAnchor.transform.localPosition = p;
			}
			if(separator)
			{
				var p = separator.localPosition;
				p.y = bounds.min.y + table.transform.localPosition.y;
				separator.localPosition = p;
			}
		};

		if (faceIconAnchor)
		{
			if(faceIconPrefab == null)
			{
				faceIconPrefab = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
			}

			var go = NGUITools.AddChild(faceIconAnchor, faceIconPrefab);
			faceIcon = go.GetComponent<FaceIconSimpleObject>();
			go.SetActive(false);
		}
	}

	public void Setup(List<OverDiveSkillData> data, int diverId = 0)
	{
		this.diverId = diverId;
		this.data = data;


		Apply();
	}

	[ContextMenu("Apply")]
	protected virtual void Apply()
	{
		// The row pool only grows. With 3 rows and 5 skills, 2 rows are added, and later calls
		// reuse them.
		for(int i = list.Count; i < data.Count; ++i)
		{
			var go = NGUITools.AddChild(table.gameObject, prefab.gameObject);
			var view = go.GetComponent<UIViewOverDiveSkill>();
			list.Add(view);
		}

		for(int i = 0; i < list.Count; ++i)
		{
			// Rows past the end of the data are hidden and given null, which also hides their icon
			// and text.
			list[i].gameObject.SetActive(i < data.Count);

			if(i < data.Count)
			{
				list[i].Setup(data[i]);
			}
			else
			{
				list[i].Setup(null);
			}
		}

		if (faceIcon)
		{
            // If diverId is 0 or not in the diver table, the face icon is hidden.
            var hasdiverdata = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverId);
			faceIcon.gameObject.SetActive(hasdiverdata);
			if (hasdiverdata)
			{
				var dd = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId];
				faceIcon.SetFaceIcon(dd.image_id);
				faceIcon.SetAttribute((ELEMENT)dd.attribution);
				faceIcon.SetSubAttribute((ELEMENT)dd.attribution_sub);
				faceIcon.SetRarity(dd.rarity);
			}
		}
		// Requesting a reposition later triggers onReposition, which moves the anchor and the
		// separator.
		table.repositionNow = true;
	}

	public void ShowTooltip(UIViewOverDiveSkill view)
	{
		if (tooltip)
		{
			// The tooltip is moved to the hovered row and then constrained inside its panel so
			// that its label stays within bounds.
			tooltip.transform.position = view.transform.position;
			tooltip.Setup(view.data);
			var label = tooltip.GetComponentInChildren<UILabel>();
			label.panel.ConstrainTargetToBounds(label.transform, true);
			var tween = tooltip.GetComponent<TweenAlpha>();
			if (tween)
			{
				tween.PlayForward();
			}
		}
	}

	public void HideTooltip()
	{
		if (tooltip)
		{
			var tween = tooltip.GetComponent<TweenAlpha>();
			if (tween)
			{
				// Hiding only reverses the alpha tween. The tooltip object stays active.
				tween.PlayReverse();
			}
		}
	}
}
