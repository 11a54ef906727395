using UnityEngine;

public class prd_combo : MonoBehaviour {

	[SerializeField]
	private UILabel rateTextUILabel;


	void Start (){
		
	}
	
	// Update is called once per frame
	void Update (){
	
	}

	/// <summary>
	/// Shows the rate with one decimal, so 2.25 is displayed as "2.2" or "2.3" depending on
	/// rounding.
	/// </summary>
	public void SetComboRate(float comboValue)
	{
		this.rateTextUILabel.text = comboValue.ToString("f1");
	}
}
