using UnityEngine;

/// <summary>
/// A row of the exchange list: the item's name, text, price and how many are left. A tap opens the
/// exchange popup for it; size is the row's height.
/// </summary>
public class ExchangeItem : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel contentLabel;
	[SerializeField] private UILabel priceLabel;
	[SerializeField] private UILabel remainLabel;
	[SerializeField] private ButtonObject button;

	private ExchangeItemInfo info = null;
	private GameObject parent = null;
	private GameObject popup = null;

	public int size
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.height : 0;
		}
	}

	public void initWithItemInfo(ExchangeItemInfo info, GameObject parent, GameObject popup)
	{
		this.info = info;
		this.parent = parent;
		this.popup = popup;
		if (titleLabel != null)
		{
			titleLabel.text = info.title;
		}
		if (contentLabel != null)
		{
			contentLabel.text = info.content;
		}
		if (priceLabel != null)
		{
			priceLabel.text = info.price.ToString();
		}
		if (remainLabel != null)
		{
			remainLabel.text = info.maximum > 0 ? string.Format("{0}/{1}", info.remain, info.maximum) : string.Empty;
		}
		if (button != null)
		{
			button.callBack = (idx, param) => OnSelect();
		}
	}

	public void OnSelect()
	{
		if (popup == null || info == null)
		{
			return;
		}
		PopupExchange script = popup.GetComponent<PopupExchange>();
		if (script != null)
		{
			script.Show(parent, info);
		}
	}
}
