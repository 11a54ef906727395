/*
 * Sets the title and notice labels to the given strings.
 */
using UnityEngine;

public class option_campaign_notice : MonoBehaviour
{
	[SerializeField] UILabel title;
	[SerializeField] UILabel notice;
	
	public void Initialize( string title, string notice )
	{
		this.title.text = title;
		this.notice.text = notice;
	}
}
