/*
 * Drives one enemy's on-screen parts: the picture, the hit point gauge and label, the turn count,
 * the element marks, and the attack and poison effects. The parts are reached by slash paths under
 * enemy_object through part(), which creates any missing step as an empty GameObject. label() and
 * sprite() add the component when it is absent, and each result is cached in a field on first use.
 * Effect prefabs are loaded from Resources on first use and destroyed by Release. enemy_object
 * must be set before any of these are used.
 */
using UnityEngine;

/// <summary>
/// 敵の表示
/// The enemy's picture, hit point gauge, attack countdown and element mark. The parts sit under
/// enemy_object by name and are made there when the object lacks them.
/// </summary>
public class EnemyDisp : MonoBehaviour
{
	public GameObject enemy_object;

	private UITexture texture;
	private GameObject gaugeRoot;
	private Transform gaugeFill;
	private UILabel hpLabel;
	private UILabel turnLabel;
	private UISprite elementSprite;
	private UISprite elementChangeSprite;
	private GameObject hideElementIcon;
	private GameObject panelRoot;
	private GameObject attackEffect;
	private GameObject poisonEffect;

	public UITexture Texture
	{
		get
		{
			if(texture == null)
			{
				// The second part() call finds the child the first one created, so both refer to
				// the same object.
				texture = part("texture").GetComponent<UITexture>() ?? part("texture").AddComponent<UITexture>();
			}
			return texture;
		}
	}

	public GameObject GetGaugeRoot
	{
		get
		{
			if(gaugeRoot == null)
			{
				gaugeRoot = part("gauge");
			}
			return gaugeRoot;
		}
	}

	public GameObject GetHPLabel
	{
		get { return HPLabel.gameObject; }
	}

	public GameObject GetHideElementIcon
	{
		get
		{
			if(hideElementIcon == null)
			{
				// This icon is instantiated from a prefab, not made by part(), so it is cached
				// only in this field.
				hideElementIcon = NGUITools.AddChild(enemy_object, Resources.Load("chara/element_hide") as GameObject);
			}
			return hideElementIcon;
		}
	}

	public GameObject GetPanelRoot()
	{
		if(panelRoot == null)
		{
			panelRoot = part("panel");
		}
		return panelRoot;
	}

	private UILabel HPLabel
	{
		get
		{
			if(hpLabel == null)
			{
				hpLabel = label("gauge/hp_value");
			}
			return hpLabel;
		}
	}

	/// <summary>
	/// Loads the enemy's picture (chB_ and the image id).
	/// </summary>
	public void Load(int imageID)
	{
		string name = "chB_" + imageID;
		// The texture is set only when the load callback runs. Until then the UITexture keeps its
		// old texture.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(name, delegate() {
			Texture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(name);
		});
	}

	//---------------------
	// ゲージ
	//---------------------
	public void SetGaugeFill(float rate)
	{
		if(gaugeFill == null)
		{
			gaugeFill = part("gauge/fill").transform;
		}
		// The rate is clamped to the range 0 to 1 and used as the x scale. For example, 1.3 gives
		// 1 and -0.2 gives 0.
		gaugeFill.localScale = new Vector3(Mathf.Clamp01(rate), 1f, 1f);
	}

	public void SetGaugeCount(int hitpoint)
	{
		HPLabel.text = hitpoint.ToString();
	}

	/// <summary>
	/// Shows the turns to the next attack, or hides the count with sw false.
	/// </summary>
	public void SetNextAttackCount(int count, bool sw)
	{
		if(turnLabel == null)
		{
			turnLabel = label("turn/turn_value");
		}
		turnLabel.text = count.ToString();
		// The text is updated even when the label is hidden, so showing it again displays the
		// latest count.
		turnLabel.gameObject.SetActive(sw);
	}

	//---------------------
	// 属性
	//---------------------
	public void SetElement(ELEMENT elem)
	{
		if(elementSprite == null)
		{
			elementSprite = sprite("element");
		}
		elementSprite.spriteName = "icon_element_" + ElementUtil.Suffix(elem);
	}

	/// <summary>
	/// The element mark shown while the element turns from src to dst.
	/// </summary>
	public void SetElementChangeSprite(ELEMENT src, ELEMENT dst)
	{
		if(elementChangeSprite == null)
		{
			elementChangeSprite = sprite("element_change");
		}
		// The name is built from the two element suffixes, source first and then destination.
		elementChangeSprite.spriteName = string.Format("icon_element_{0}_{1}", ElementUtil.Suffix(src), ElementUtil.Suffix(dst));
	}

	public void ShowElementChangeAnimation(ELEMENT src, ELEMENT dst)
	{
		SetElementChangeSprite(src, dst);
		// trigger only acts when element_change has an Animator. A child that part() creates has
		// none, so nothing plays.
		trigger(part("element_change"), "start");
	}

	//---------------------
	// 演出
	//---------------------
	public void StartAttackEffect()
	{
		if(attackEffect == null)
		{
			attackEffect = NGUITools.AddChild(enemy_object, Resources.Load("chara/enemy_attack") as GameObject);
		}
		trigger(attackEffect, "start");
	}

	public void StartPoisonEffect()
	{
		if(poisonEffect == null)
		{
			poisonEffect = NGUITools.AddChild(enemy_object, Resources.Load("chara/st_poison") as GameObject);
		}
		// The cached effect is reused and reactivated on each call. After Release destroys it,
		// Unity's null check fails, so the next call loads a new one.
		poisonEffect.SetActive(true);
	}

	public void Release()
	{
		if(texture != null)
		{
			// Only the reference is cleared here. The texture itself is not unloaded.
			texture.mainTexture = null;
		}
		if(attackEffect != null)
		{
			Destroy(attackEffect);
		}
		if(poisonEffect != null)
		{
			Destroy(poisonEffect);
		}
	}

	//---------------------
	// 部品
	//---------------------
	private GameObject part(string path)
	{
		// For example, "gauge/hp_value" finds or makes gauge under enemy_object, then hp_value
		// under gauge. Each Find looks at direct children only.
		Transform parent = enemy_object.transform;
		foreach(string name in path.Split('/'))
		{
			Transform child = parent.Find(name);
			if(child == null)
			{
				child = new GameObject(name).transform;
				child.parent = parent;
			}
			parent = child;
		}
		return parent.gameObject;
	}

	private void trigger(GameObject obj, string name)
	{
		// A null object, or one without an Animator, is ignored.
		Animator animator = (obj != null) ? obj.GetComponent<Animator>() : null;
		if(animator != null)
		{
			animator.SetTrigger(name);
		}
	}

	private UILabel label(string path)
	{
		GameObject obj = part(path);
		return obj.GetComponent<UILabel>() ?? obj.AddComponent<UILabel>();
	}

	private UISprite sprite(string path)
	{
		GameObject obj = part(path);
		return obj.GetComponent<UISprite>() ?? obj.AddComponent<UISprite>();
	}
}
