/*
 * Displays six gem shares as stacked fill sprites. SetGemRate adjusts the shares and then tweens
 * each sprite's fill to the running total of the colours up to and including its own. Before
 * display, each must-show gem whose share is below 0.01 is raised to 0.01, and the largest share
 * pays for the difference, so the total stays the same. Each SetDefinitelyShowGem overload
 * replaces the must-show set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GemRate : MonoBehaviour
{
	[SerializeField] private UIWidget background;
	[SerializeField] private UISprite redGemSprite;
	[SerializeField] private UISprite blueGemSprite;
	[SerializeField] private UISprite greenGemSprite;
	[SerializeField] private UISprite whiteGemSprite;
	[SerializeField] private UISprite purpleGemSprite;
	[SerializeField] private UISprite lifeGemSprite;	

	private List<ELEMENT> definitelyShowGem = new List<ELEMENT>();

	//#バフ演出で利用
	public List<ELEMENT> GetDefinitelyShowGem()
	{
		// Returns the live list, so anything the caller adds or removes changes later calls to
		// Normalize.
		return definitelyShowGem;
	}

	//#必ず表示するジェムを設定
	public void SetDefinitelyShowGem(bool red, bool blue, bool green, bool white, bool purple, bool life)
	{
		// A new list on each call drops every earlier selection instead of merging with it.
		this.definitelyShowGem = new List<ELEMENT>();

		if(red != false) { definitelyShowGem.Add(ELEMENT.RED);	}
		if(blue != false) { definitelyShowGem.Add(ELEMENT.BLUE);	}
		if(green != false) { definitelyShowGem.Add(ELEMENT.GREEN);	}
		if(white != false) { definitelyShowGem.Add(ELEMENT.WHITE);	}
		if(purple != false) { definitelyShowGem.Add(ELEMENT.PURPLE);	}
		if(life != false) { definitelyShowGem.Add(ELEMENT.LIFE);	}
	}

	//#表示しないジェムを含むか含まないの判定をListで渡せるように
	public void SetDefinitelyShowGem(List<ELEMENT> gems){
		SetDefinitelyShowGem(
			gems.Contains(ELEMENT.RED) ? true : false,
			gems.Contains(ELEMENT.BLUE) ? true : false,
			gems.Contains(ELEMENT.GREEN) ? true : false,
			gems.Contains(ELEMENT.WHITE) ? true : false,
			gems.Contains(ELEMENT.PURPLE) ? true : false,
			gems.Contains(ELEMENT.LIFE) ? true : false
		);
	}

	//#味方一覧で利用
	public void SetDefinitelyShowGem(Dictionary<ELEMENT, bool> gemData){
		// Only gems mapped to true are kept; false and absent keys both mean the gem is not forced
		// to show.
		var includeGem = gemData.Where(x => x.Value).Select(x => x.Key).ToList();
		SetDefinitelyShowGem(includeGem);
	}

	/// <summary>
	/// 0 ~ 1.0
	/// </summary>
	/// <param name="rate">Float[] { Fire, Water, Wind, Light, Dark, Recover }</param>
	public void SetGemRate(float[] rate)
	{
		// The array order differs from the parameter order: rate[0] goes to white and rate[1] to
		// red, and so on as shown. The array needs at least six elements.
		SetGemRate(rate[1], rate[2], rate[3], rate[0], rate[4], rate[5]);
	}

	/// <summary>
	/// 0 ~ 1.0
	/// </summary>
	/// <param name="red">The red component.</param>
	///  <param name="blue">The blue component.</param>
	/// <param name="green">The green component.</param>
	///  <param name="white">The white component.</param>
	/// <param name="purple">The purple component.</param>
	/// <param name="life">The life component.</param>
	public void SetGemRate(float red, float blue, float green, float white, float purple, float life)
	{
		var resultDic = Normalize(red, blue, green, white, purple, life);
		red = resultDic[ELEMENT.RED];
		blue = resultDic[ELEMENT.BLUE];
		green = resultDic[ELEMENT.GREEN];
		white = resultDic[ELEMENT.WHITE];
		purple = resultDic[ELEMENT.PURPLE];
		life = resultDic[ELEMENT.LIFE];
			
		// Example: shares 0.2, 0.3, 0.1, 0.2, 0.1 and 0.1 give fills of 0.2, 0.5, 0.6, 0.8, 0.9
		// and 1.0, so the last sprite reaches the sum of all shares.
		var fillAmount = red;
		TweenSprite(redGemSprite, fillAmount);
		fillAmount += blue;
		TweenSprite(blueGemSprite, fillAmount);
		fillAmount += green;
		TweenSprite(greenGemSprite, fillAmount);
		fillAmount += white;
		TweenSprite(whiteGemSprite, fillAmount);
		fillAmount += purple;
		TweenSprite(purpleGemSprite, fillAmount);
		fillAmount += life;
		TweenSprite(lifeGemSprite, fillAmount);
	}

	private Dictionary<ELEMENT, float> Normalize(float red, float blue, float green, float white, float purple, float life)
	{
		const float normalizeValue = 0.01f;
		var Dictionary = new Dictionary<ELEMENT, float>(){
			{ELEMENT.RED, red},
			{ELEMENT.BLUE, blue},
			{ELEMENT.GREEN, green},
			{ELEMENT.WHITE, white},
			{ELEMENT.PURPLE, purple},
			{ELEMENT.LIFE, life},
		};

		// Example: red 0.005 is must-show and blue 0.6 is the largest. Blue first gains 0.005 to
		// 0.605, red is set to 0.01, and blue then loses 0.01 to 0.595. Gems that are not
		// must-show keep tiny shares unchanged. The largest gem is chosen before any adjustment.
		var normalizeDic = Dictionary.Where(x => x.Value < normalizeValue && definitelyShowGem.Contains(x.Key)).ToDictionary(x => x.Key, x => x.Value);
		var maxGem = Dictionary.OrderByDescending(x => x.Value).First();
		Dictionary[maxGem.Key] += normalizeDic.Sum(x => x.Value);
		foreach(var normalize in normalizeDic){
			Dictionary[normalize.Key] = normalizeValue;
		}
		Dictionary[maxGem.Key] -= normalizeDic.Count * normalizeValue;

		return Dictionary;
	}

	private void TweenSprite(UISprite sprite, float fillAmount)
	{
		TweenValue tween = TweenValue.Begin(sprite.gameObject, 1f, 1f, 0f);
		tween.from = sprite.fillAmount;
		tween.to = fillAmount;
		// Old listeners are removed first, so a tween reused on the same object holds one handler.
		// Starting from the current fill makes the bar move on from where it is now.
		tween.onUpdate.RemoveAllListeners();
		tween.onUpdate.AddListener((x) => sprite.fillAmount = x);			
	}

	/// <summary>
	/// Opens the popup.
	/// </summary>
	public void OpenPopup()
	{
		PopupFactory.GemRatePopup(string.Empty);
	}
}
