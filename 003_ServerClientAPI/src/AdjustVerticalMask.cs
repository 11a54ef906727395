/*
 * Places the top and bottom masks at mirrored heights about the centre, taking the offset from the
 * first height band the content reaches, so taller content pulls both masks inward.
 */
using UnityEngine;

public class AdjustVerticalMask : MonoBehaviour
{	
	[SerializeField]
	private Transform	topMask;
	
	[SerializeField]
	private Transform	bottomMask;

	public void SetMaskPosition(int contentHeight)
	{
		// Bands are checked from tallest down, so a height of 1300 lands in the 1280 band
		// (±0.889); heights under 1280 leave both masks where they are.
		if(contentHeight >= 1385)
		{
			this.topMask.localPosition = new Vector3(0f,0.819f,0f);
			this.bottomMask.localPosition = new Vector3(0f,-0.819f,0f);
		}
		else if(contentHeight >= 1330)
		{
			this.topMask.localPosition = new Vector3(0f,0.857f,0f);
			this.bottomMask.localPosition = new Vector3(0f,-0.857f,0f);
		}
		else if(contentHeight >= 1315)
		{
			this.topMask.localPosition = new Vector3(0f,0.865f,0f);
			this.bottomMask.localPosition = new Vector3(0f,-0.865f,0f);
		}
		else if(contentHeight >= 1280)
		{
			this.topMask.localPosition = new Vector3(0f,0.889f,0f);
			this.bottomMask.localPosition = new Vector3(0f,-0.889f,0f);
		}
	}
}
