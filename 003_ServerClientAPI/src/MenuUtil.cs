/*
 * Collects UI helpers for NGUI widgets, Animator parameters, party cost checks and diver
 * master-data lookups, plus per-frame animations driven by one MenuUtil instance. The static
 * helpers find their target as the given GameObject or as a child found with Transform.Find by
 * tag, then set a property at once or queue a countUp or deleteObject entry. Those queues live on
 * MenuSystem.Instance.menuUtil, so they advance only when that instance's Update is called once
 * per frame. Update also drives the shared static blink colors and the UV scroll rectangle. Party
 * and diver helpers read SaveData and RootController.Instance.diverData.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class MenuUtil
{
	/// <summary>
	/// Pending number, gauge and color animations; each entry is advanced once per Update and
	/// dropped once its target is cleared or destroyed.
	/// </summary>
	public List<countUp> CountUpList = new List<countUp>();
	/// <summary>
	/// Objects waiting for destruction; each entry counts down one step per Update.
	/// </summary>
	public List<deleteObject> DeleteObjectList = new List<deleteObject>();

	//////////////////////////////////////////////////////////////////////////
	private static int blink_count = 0;
	private static int blink_disp_time = 50;
	private static int blink_change_time = 25;

	/// <summary>
	/// BlinkColor alpha runs 0 to 1; BlinkColor2 runs 0.1 to 1, so BlinkColor2 never turns fully
	/// transparent.
	/// </summary>
	public static Color BlinkColor = new Color(1f, 1f, 1f, 0f);
	public static Color BlinkColor2 = new Color(1f, 1f, 1f, 0f);
	/// <summary>
	/// Flips at the end of each full blink cycle, so callers can alternate between two displays
	/// every cycle.
	/// </summary>
	public static bool BlinkMain = true;

	/// <summary>
	/// Only x is changed, by Update, which wraps it into 0 to 1 so the rectangle scrolls
	/// horizontally without growing.
	/// </summary>
	public static Rect UVScrollU = new Rect(0f, 0f, 1f, 1f);
    private static float UVScrollSpeed = 0.02f;
    private static float UVScroll = 0f;
    
    /// <summary>
    /// Half-width of the visible band used by ShowCheck and Show; SetClip may scale it.
    /// </summary>
    public static float showCheckHalf = 1.2f;
    public static int diverIconDispRow = 5;

	/// <summary>
	/// One animation job; type picks which fields are used: 0 label and numbers, 1 gauge, rates and
	/// delay, 2 widget and colors.
	/// </summary>
	public class countUp
	{
		public UISprite gauge;
		public float srcRate;
		public float dstRate;

		public UILabel label;
		public long srcNumber;
		public long dstNumber;
		/// <summary>
		/// frame counts completed steps; with frameMax it gives the fraction frame/frameMax.
		/// frameMax starts at 1 so an unset entry never divides by zero.
		/// </summary>
		public long frame;
		public long frameMax = 1;
		/// <summary>
		/// Steps to wait before a gauge starts moving; only type 1 reads it.
		/// </summary>
		public int delay;

		public UIWidget widget;
		public Color scol;
		public Color dcol;

		public int type;
	};
	public class deleteObject
	{
		public GameObject obj;
		/// <summary>
		/// Remaining Update calls before obj is destroyed.
		/// </summary>
		public int count;
	};

	//////////////////////////////////////////////////////////////////
	public MenuUtil()
	{
	}

	/// <summary>
	/// Call once per frame. Advances every queued animation, the blink cycle, the UV scroll and the
	/// delayed-destroy queue, in that order.
	/// </summary>
	public void Update()
	{
		// Walks backwards so Remove during the loop never skips the next entry.
		for(int i=CountUpList.Count-1; i>=0; i--)
		{
			countUp c = CountUpList[i];

			switch(c.type){
			case 0:	// 数値
				// A finished entry has label set to null, so it is removed on the Update after its
				// last step; a destroyed label also compares equal to null in Unity and is dropped
				// the same way.
				if(c.label==null){
					CountUpList.Remove(c);
					break;
				}
				{
					c.frame++;
					// Multiplies before dividing in long arithmetic. Example: 0 to 100 over 30
					// frames shows 100*1/30 = 3 on frame 1 and exactly 100 on frame 30.
					long shown = c.srcNumber + (c.dstNumber-c.srcNumber) * c.frame/c.frameMax;
					// "n0" shows the number with group separators and no decimals.
					c.label.text = shown.ToString("n0");

					if(c.frame>=c.frameMax){
						c.label = null;
					}
				}
				break;
			case 1:	// ゲージ
				if(c.gauge==null){
					CountUpList.Remove(c);
					break;
				}
				// The delay is consumed before frame advances, so a delay of 5 leaves the gauge
				// untouched for 5 updates before its first step.
				if(c.delay>0){
					c.delay--;
					break;
				}
				{
					c.frame++;
					// The long frame is promoted to float, so the fill moves smoothly and reaches
					// dstRate exactly when frame equals frameMax.
					c.gauge.fillAmount = c.srcRate + (c.dstRate-c.srcRate) * c.frame/c.frameMax;
					if(c.frame>=c.frameMax){
						c.gauge = null;
					}
				}
				break;
			case 2:	// 色変更
				if(c.widget==null){
					CountUpList.Remove(c);
					break;
				}
				{
					c.frame++;
					// The float cast keeps the ratio fractional; without it integer division would
					// jump straight from scol to dcol.
					c.widget.color = Color.Lerp(c.scol, c.dcol, (float)c.frame/c.frameMax);
					if(c.frame>=c.frameMax){
						c.widget = null;
					}
				}
				break;
			}
		}

        ///////////////////////////////////////////////////////////////////
        blink_count++;
        // With the default values the cycle is counts 1–25 fade in, 26–75 full, 76–100 fade out,
        // and at 101 BlinkMain flips and the counter resets.
        if (blink_count <= blink_change_time)
        {
            float rate = (float)blink_count / blink_change_time;
            BlinkColor.a = rate;
            // Example: count 10 gives rate 0.4, so BlinkColor.a = 0.4 and BlinkColor2.a = 0.1 +
            // 0.9 * 0.4 = 0.46.
            BlinkColor2.a = Mathf.Lerp(0.1f, 1f, rate);
        }
        else if (blink_count <= blink_change_time + blink_disp_time)
        {
            BlinkColor.a = 1f;
            BlinkColor2.a = 1f;
        }
        else if (blink_count <= blink_change_time + blink_disp_time + blink_change_time)
        {
            float rate;
            // Mirrors the fade-in: count 85 gives 1 - 10/25 = 0.6.
            rate = 1.0f - (float)(blink_count - (blink_change_time + blink_disp_time)) / blink_change_time;
            BlinkColor.a = rate;
            BlinkColor2.a = Mathf.Lerp(0.1f, 1f, rate);
        }
        else if (blink_count > blink_change_time + blink_disp_time + blink_change_time)
        {
            BlinkMain = BlinkMain ? false : true;
            // Alpha keeps its last fade-out value, 0 for BlinkColor, on this reset step.
            blink_count = 0;
        }

        ///////////////////////////////////////////////////////////////////
        UVScroll += UVScrollSpeed;
        // Wraps by subtracting rather than resetting to 0, so the overshoot carries over and one
        // loop takes about 50 updates at 0.02.
        if (UVScroll > 1)
        {
            UVScroll -= 1;
        }
        UVScrollU.Set(UVScroll, 0f, 1f, 1f);

        ///////////////////////////////////////////////////////////////////
		for(int i=DeleteObjectList.Count-1; i>=0; i--)
		{
			deleteObject c = DeleteObjectList[i];
			// Decrements before testing, so delayCount 0 destroys on the next Update and
			// delayCount 3 on the third Update after queueing.
			if((--c.count) <= 0){
				GameObject.Destroy(c.obj);
				DeleteObjectList.Remove(c);
			}
		}
	}

    /// <summary>
    /// Multiplies the current value, so each extra call compounds the scale; call it once after
    /// aspect settings are known.
    /// </summary>
    public static void SetClip()
    {
        if (RootViewController.aspect5x8)
        {
            showCheckHalf = showCheckHalf * 1.109375f * RootViewController.fr;
        }
    }

    ///////////////////////////////////////////////////////////////////
    public static void DestroyObject(GameObject obj, int delayCount = 0)
    {
        deleteObject c = new deleteObject();
        c.obj = obj;
        c.count = delayCount;
        MenuSystem.Instance.menuUtil.DeleteObjectList.Add(c);
    }

    /// <summary>
    /// Returns the label it changed, or null when obj is null or no UILabel is found on obj or the
    /// tagged child.
    /// </summary>
    public static UILabel LabelText(GameObject obj, string tag, string text, bool bMakeNow = false)
    {
		UILabel l = null;
		if(obj == null){
			return l;
		}
		if(tag == null){
			l = obj.GetComponent<UILabel>();
		}else{
        	// Transform.Find accepts a slash-separated path, so tag may name a nested child.
        	Transform child = obj.transform.Find(tag);
			if(child != null){
				l = child.GetComponent<UILabel>();
			}
		}
        if(l!=null)
        {
            l.text = text;
			// Resizes the widget to its new text only after the text is set.
			if(bMakeNow) l.MakePixelPerfect();

        }
        else
        {
        }
		return l;
    }

    /// <summary>
    /// Sets text and color together; obj must not be null, since it is used without a check.
    /// </summary>
    public static void LabelTextColor(GameObject obj, string tag, string text, Color color)
    {
        UILabel l = null;
        if (tag == null)
        {
            l = obj.GetComponent<UILabel>();
        }
        else
        {
            Transform child = obj.transform.Find(tag);
            if (child != null)
            {
                l = child.GetComponent<UILabel>();
            }
        }
        if (l != null)
        {
            l.text = text;
            l.color = color;
        }
        else
        {
        }
    }

    /// <summary>
    /// Starts a count-up animation; the label keeps its old text until the next Update. A non-null
    /// tag must name an existing child, and frame 0 means 30 steps.
    /// </summary>
    public static UILabel LabelNumber(GameObject obj, string tag, int srcNumber, int dstNumber, int frame)
    {
        UILabel l = null;
        if(tag == null){
			l = obj.GetComponent<UILabel>();
		}else{
        	l = obj.transform.Find(tag).GetComponent<UILabel>();
		}
        if (l != null)
        {
            countUp c = new countUp();
            c.label = l;
            c.srcNumber = srcNumber;
            c.dstNumber = dstNumber;
            c.frame = 0;
            c.frameMax = (frame == 0) ? 30 : frame;
            c.type = 0;
            MenuSystem.Instance.menuUtil.CountUpList.Add(c);
        }
		return l;
    }

    /// <summary>
    /// Same as the int overload but takes CheckedLong values, converted to long with explicit casts
    /// before queueing.
    /// </summary>
    public static UILabel LabelNumber(GameObject obj, string tag, CheckedLong srcNumber, CheckedLong dstNumber, int frame)
    {
	    UILabel l = null;
	    if(tag == null){
			l = obj.GetComponent<UILabel>();
		}else{
	    	l = obj.transform.Find(tag).GetComponent<UILabel>();
		}
	    if (l != null)
	    {
		    countUp c = new countUp();
		    c.label = l;
		    c.srcNumber = (long)srcNumber;
		    c.dstNumber = (long)dstNumber;
		    c.frame = 0;
		    c.frameMax = (frame == 0) ? 30 : frame;
		    c.type = 0;
		    MenuSystem.Instance.menuUtil.CountUpList.Add(c);
	    }
	    return l;
    }

    /// <summary>
    /// tag must name an existing child; a child without UITexture is left untouched.
    /// </summary>
    public static void Texture(GameObject obj, string tag, Texture texture)
    {
        UITexture t = obj.transform.Find(tag).GetComponent<UITexture>();

        if (t != null)
        {
            t.mainTexture = texture;
        }
        else
        {
        }
    }

    /// <summary>
    /// A null rcName clears the texture; Resources.Load cast with "as" gives null when the asset is
    /// missing or not a Texture2D.
    /// </summary>
    public static void Texture(GameObject obj, string tag, string rcName)
    {
        UITexture t = obj.transform.Find(tag).GetComponent<UITexture>();

        if (t != null)
        {
            if (rcName == null)
            {
                t.mainTexture = null;
            }
            else
            {
                t.mainTexture = Resources.Load(rcName) as Texture2D;
            }
        }
        else
        {
        }
    }

    public static void TextureASync(GameObject obj, string tag, string rcName, string rcPath = null, string ext = ".png")
    {
		// The load finishes later; the callback checks obj again because the object may have been
		// destroyed meanwhile, then hands the assignment to the resource manager.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture(rcName, () => {
			if (null != obj) {
				Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(obj, tag, rcName);
			}
		});
    }

    public static void Sprite(GameObject obj, string tag, string rcName)
    {
        // Loads synchronously from Resources; tag must name an existing child.
        SpriteRenderer sp = obj.transform.Find(tag).GetComponent<SpriteRenderer>();

        if (sp != null)
        {
            sp.sprite = Resources.Load<Sprite>(rcName);
        }
        else
        {
        }
    }

    public static void SpriteASync(GameObject obj, string tag, string rcName, string rcPath = null, string ext = ".png")
    {
        // The renderer is found now, before the load starts, so the tagged child must already
        // exist.
        SpriteRenderer sp = obj.transform.Find(tag).GetComponent<SpriteRenderer>();

        if (sp != null)
        {
			Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadSprite(rcName, () => {
				// A destroyed renderer compares equal to null in Unity, so late loads are ignored.
				if (null != sp) {
					sp.sprite = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Sprite(rcName);
				}
			});
        }
        else
        {
        }
    }

	public static void SpriteName(GameObject obj, string tag, string spriteName)
	{
		// A null tag uses obj's own UISprite; the sprite name is looked up in the sprite's current
		// atlas.
		UISprite t = (tag == null ? obj.transform : obj.transform.Find(tag)).GetComponent<UISprite>();

		if (t != null)
		{
			t.spriteName = spriteName;
		}
		else
		{
		}
	}

    /// <summary>
    /// Unlike most helpers here, a missing child is ignored instead of failing.
    /// </summary>
    public static void WidgetColor(GameObject obj, string tag, Color col)
    {
	    Transform child = obj.transform.Find(tag);
	    if(child != null){
		    UIWidget w = child.GetComponent<UIWidget>();
			if (w != null)
			{
			    w.color = col;
			}
			else
			{
			}
		}
    }

    /// <summary>
    /// Sets scol at once so the widget does not show its old color before the first Update step,
    /// then queues a type 2 fade to dcol over frame steps (30 when frame is 0).
    /// </summary>
    public static void WidgetColor(GameObject obj, string tag, Color scol, Color dcol, int frame = 0)
    {
        GameObject target = obj;

        if (tag != null)
        {
            target = obj.transform.Find(tag).gameObject;
        }
		UIWidget w = target.GetComponent<UIWidget>();
		countUp c = new countUp();
		w.color = scol;
		c.widget = w;
		c.scol = scol;
		c.dcol = dcol;
		c.frame = 0;
		c.frameMax = (frame==0) ? 30 : frame;
		c.type = 2;
		MenuSystem.Instance.menuUtil.CountUpList.Add(c);
    }


    ///////////////////////////////////////////////////////////////////
    public static void ColliderSize(GameObject obj, string tag, int width, int height)
    {
        GameObject target = obj;

        if (tag != null)
        {
	        // Returns quietly when the tagged child is missing; the target must carry a
	        // BoxCollider.
	        Transform child = target.transform.Find(tag);
	        if(child == null){
		        return;
	        }
	        target = child.gameObject;
        }
        BoxCollider c = target.GetComponent<BoxCollider>();
        // The Vector2 becomes a Vector3 with z 0.
        c.size = new Vector2(width, height);
    }

    public static void WidgetSize(GameObject obj, string tag, int width, int height)
    {
        GameObject target = obj;

        if (tag != null)
        {
	        Transform child = target.transform.Find(tag);
	        if(child == null){
		        return;
	        }
	        target = child.gameObject;
        }
        // SetDimensions changes width and height through NGUI, which updates anchors and geometry,
        // rather than scaling the transform.
        UIWidget w = target.GetComponent<UIWidget>();
        w.SetDimensions(width, height);
    }

    public static void Scale(GameObject obj, string tag, float sx, float sy)
    {
        GameObject target = obj;

        if (tag != null)
        {
            target = obj.transform.Find(tag).gameObject;
        }
        // The implicit Vector2-to-Vector3 conversion sets the z scale to 0.
        target.transform.localScale = new Vector2(sx, sy);
    }

    public static void Position(GameObject obj, string tag, float px, float py)
    {
        GameObject target = obj;

        if (tag != null)
        {
            target = obj.transform.Find(tag).gameObject;
        }
        // Only local coordinates change, and z becomes 0 through the Vector2 conversion.
        target.transform.localPosition = new Vector2(px, py);
    }

    /// <summary>
    /// Returns the object whose active state was set, or null when the tagged child is missing.
    /// </summary>
    public static GameObject Active(GameObject obj, string tag, bool bActive) 
    {
        if (tag != null)
        {
            Transform child = obj.transform.Find(tag);
            if(child != null){
	            obj = child.gameObject;
			}else{
	            obj = null;
			}
        }
        if (obj != null)
        {
            obj.SetActive(bActive);
        }
        else
        {
        }
		return obj;
    }

    /// <summary>
    /// Sets the fill at once; any queued gauge animation on the same sprite will overwrite it on
    /// the next Update unless GaugeCancel is called.
    /// </summary>
    public static void Gauge(GameObject obj, string tag, float rate)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        if (obj != null)
        {
            UISprite sp = obj.GetComponent<UISprite>();
			if(sp != null){
	            sp.fillAmount = rate;
			}else{
			}
        }
        else
        {
        }
    }

    /// <summary>
    /// Queues a type 1 animation; the fill is not set now, so with a delay the sprite shows its
    /// current fill until the delay runs out.
    /// </summary>
    public static void Gauge(GameObject obj, string tag, float srcRate, float dstRate, int frame, int delay = 0)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        if (obj != null)
        {
            UISprite gauge = obj.GetComponent<UISprite>();
            if (gauge != null)
            {
                countUp c = new countUp();
                c.gauge = gauge;
                c.srcRate = srcRate;
                c.dstRate = dstRate;
                c.frame = 0;
                c.frameMax = (frame == 0) ? 30 : frame;
                c.delay = delay;
                c.type = 1;    // ゲージ増減
                MenuSystem.Instance.menuUtil.CountUpList.Add(c);
            }
            else
            {
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Removes every queued animation on this sprite, leaving fillAmount wherever the last step put
    /// it.
    /// </summary>
    public static void GaugeCancel(GameObject obj, string tag)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        if (obj != null)
        {
            UISprite gauge = obj.GetComponent<UISprite>();
            if (gauge != null)
            {
	            for(int i=MenuSystem.Instance.menuUtil.CountUpList.Count-1; i>=0; i--)
	            {
		            countUp c = MenuSystem.Instance.menuUtil.CountUpList[i];

					if(c.gauge == gauge){
                    	MenuSystem.Instance.menuUtil.CountUpList.Remove(c);
					}
				}
			}
		}
	}

    public static void ChildListWidgetColor(GameObject obj, string tag, Color col)
    {
        // GetComponentsInChildren without arguments includes obj itself and skips inactive
        // descendants.
        Transform[] t = obj.transform.GetComponentsInChildren<Transform>();

        foreach (Transform child in t)
        {
            if (tag == null)
            {
                UIWidget g = child.gameObject.GetComponent<UIWidget>();
                if (g != null)
                {
                    g.color = col;
                }
            }
            else if (child.gameObject.ToString().StartsWith(tag))
            {
                UIWidget g = child.gameObject.GetComponent<UIWidget>();
                if (g != null)
                {
                    g.color = col;
                }
                else
                {
                }
            }
        }
    }

    /// <summary>
    /// Applies the layer to obj and every active descendant.
    /// </summary>
    public static void SetLayer(GameObject obj, int layer)
    {
        Transform[] t = obj.transform.GetComponentsInChildren<Transform>();

        foreach (Transform child in t)
        {
            child.gameObject.layer = layer;
		}
    }

	/// <summary>
	/// Copies layers node by node in traversal order, so both hierarchies must have the same shape;
	/// when the node counts differ nothing changes.
	/// </summary>
	public static void SetLayer(GameObject tgt, GameObject src)
	{
		Transform[] t = tgt.transform.GetComponentsInChildren<Transform>();
		Transform[] s = src.transform.GetComponentsInChildren<Transform>();

		if(t.Length != s.Length){
			return;
		}
		for(int i=0; i<t.Length; i++){
			t[i].gameObject.layer = s[i].gameObject.layer;
		}
	}

    //////////////////////////////////////////////////////////////
    public static void SetTrigger(GameObject obj, string tag, string trigger)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        if (null != obj)
        {
            // The Animator must be on the target; names go through the hash cache.
            obj.GetComponent<Animator>().SetTrigger(getAnimatorHash(trigger));
        }
    }

    public static void SetBool(GameObject obj, string tag, string name, bool value)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        obj.GetComponent<Animator>().SetBool(getAnimatorHash(name), value);
    }

    public static bool GetBool(GameObject obj, string tag, string name)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        return obj.GetComponent<Animator>().GetBool(getAnimatorHash(name));
    }

    public static void SetInteger(GameObject obj, string tag, string name, int value)
    {
        if (tag != null)
        {
            obj = obj.transform.Find(tag).gameObject;
        }
        obj.GetComponent<Animator>().SetInteger(getAnimatorHash(name), value);
    }

    private static Dictionary<string, int> animatorHashes = new Dictionary<string, int>();

    /// <summary>
    /// Caches Animator.StringToHash results so repeated parameter names are hashed once; the cache
    /// is static and grows with each new name.
    /// </summary>
    private static int getAnimatorHash(string name)
    {
        if (animatorHashes.ContainsKey(name))
        {
            return animatorHashes[name];
        }
        int hash = Animator.StringToHash(name);
        animatorHashes.Add(name, hash);
        return hash;
    }

    //////////////////////////////////////////////////////////////
    public static void Refresh(GameObject obj, string tag)
    {
		// Missing child or missing UIPanel is ignored.
		UIPanel panel = null;
		if(tag != null){
			Transform child = obj.transform.Find(tag);
			if(child != null){
				panel = child.GetComponent<UIPanel>();
			}
		}else{
			panel = obj.GetComponent<UIPanel>();
		}
		if(panel != null){
			panel.Refresh();
		}
    }

    //////////////////////////////////////////////////////////////
    public static void SetDirty(GameObject obj, string tag)
    {
		// Missing child or missing UIPanel is ignored.
		UIPanel panel = null;
		if(tag != null){
			Transform child = obj.transform.Find(tag);
			if(child != null){
				panel = child.GetComponent<UIPanel>();
			}
		}else{
			panel = obj.GetComponent<UIPanel>();
		}
		if(panel != null){
			panel.SetDirty();
		}
    }

    //////////////////////////////////////////////////////////////
    public static GameObject AddChild(GameObject parent, GameObject obj, bool bChild = false)
    {
        GameObject tmp = NGUITools.AddChild(parent, obj);
        if (bChild)
        {
			SetLayer(tmp, obj);
		}else{
			SetLayer(tmp, obj.layer);
		}
		return tmp;
    }

    /// <summary>
    /// Removing the cloned UIPanel lets the child draw in the parent panel; GameObject.Destroy runs
    /// at the end of the frame, so the component still exists until then.
    /// </summary>
    public static GameObject AddPanelChild(GameObject panel, GameObject obj, bool bRemovePanel = true)
    {
        GameObject tmp = NGUITools.AddChild(panel, obj);
        if (bRemovePanel)
        {
            UIPanel pnl = tmp.GetComponent<UIPanel>();
            if(pnl != null){
	            GameObject.Destroy(pnl);
	        }
        }
        return tmp;
    }

    //////////////////////////////////////////////////////////////
    // Party
    public static bool CheckParty(int partyIndex, int diverID)
    {
        // Parties have four slots; SaveData.GetPartySetsIndex returns what each slot holds,
        // compared directly with diverID.
        for (int i = 0; i < 4; i++)
        {
            int index = SaveData.GetPartySetsIndex(partyIndex, i);
            if (diverID == index)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the slot 0–3 that holds diverID, or -1 when none does.
    /// </summary>
    public static int CheckPartyNomber(int partyIndex, int diverID)
    {
        for (int i = 0; i < 4; i++)
        {
            int index = SaveData.GetPartySetsIndex(partyIndex, i);
            if (diverID == index)
            {
                return i;
            }
        }
        return -1;
    }

    public static bool CheckPartyAll(int diverID)
    {
        // Scans parties 0–6, four slots each, returning true on the first match.
        for(int j=0; j<7; j++){
	        for (int i = 0; i < 4; i++)
	        {
	            int index = SaveData.GetPartySetsIndex(j, i);
	            if (diverID == index)
	            {
	                return true;
	            }
	        }
	    }
        return false;
    }

    public static bool IsLeaderDiver(int diverIndex)
    {
        List<int> list = SaveData.GetElementLeader();

        foreach(int index in list) 
        {
            // Leader list entries are inventory IDs with -1 for empty; each is converted to an
            // index before comparing.
            if(index != -1 && diverIndex == SaveData.DiverInventoryIDToIndex(index)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks whether diverIndex may go into slot idx: sums the cost of the other occupied slots,
    /// with values above 0 counted, skipping idx because it is being replaced. Example: partyCost
    /// 50, others 12 + 15, candidate 20 gives 47, so true.
    /// </summary>
    public static bool CheckPartyJoin(int partyIndex, int idx, int diverIndex)
    {
        int cost = 0;
        for (int i = 0; i < 4; i++)
        {
            if (idx != i && SaveData.GetPartySetsIndex(partyIndex, i) > 0)
            {
                SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(partyIndex, i));
                DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[dif.DiverID];
                cost += dd.cost;
            }
        }
        SaveData.DiverInfo di = SaveData.GetDiverInfoIndex(diverIndex);
        DiversData.DiverData d = RootController.Instance.diverData.DiverSets[di.DiverID];

        if (d.cost + cost <= SaveData.Data.partyCost)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same cost rule as CheckPartyJoin, but the candidate is a master-data diver ID, so no
    /// SaveData lookup is needed for it.
    /// </summary>
    public static bool CheckPartyJoinDiverID(int partyIndex, int idx, int diverID)
    {
        int cost = 0;
        for (int i = 0; i < 4; i++)
        {
            if (idx != i && SaveData.GetPartySetsIndex(partyIndex, i) > 0)
            {
                SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(partyIndex, i));
                DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[dif.DiverID];
                cost += dd.cost;
            }
        }
        DiversData.DiverData d = RootController.Instance.diverData.DiverSets[diverID];

        if (d.cost + cost <= SaveData.Data.partyCost)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether the whole party, all four slots, fits within SaveData.Data.partyCost.
    /// </summary>
    public static bool CheckPartyCost(int partyIndex)
    {
        int cost = 0;
        for (int i = 0; i < 4; i++)
        {
            if (SaveData.GetPartySetsIndex(partyIndex, i) > 0)
            {
                SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(partyIndex, i));
                DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[dif.DiverID];
                cost += dd.cost;
            }
        }

        if (cost <= SaveData.Data.partyCost)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// dir above 0 tests world x, otherwise world y; an object is active only strictly inside
    /// (-showCheckHalf, showCheckHalf), so with 1.2 an object at y = 1.2 is hidden. Null entries
    /// are skipped.
    /// </summary>
    public static void ShowCheck(ref List<GameObject> list, int dir = 0)
    {
        if (dir > 0)
        {
	        foreach (GameObject obj in list)
    	    {
        	    if (obj != null)
            	{
					float x = obj.transform.position.x;
	                if (x < showCheckHalf && x > -showCheckHalf)
    	            {
        	            obj.SetActive(true);
            	    }
                	else
	                {
    	                obj.SetActive(false);
        	        }
            	}
	        }
	    }
	    else
	    {
	        foreach (GameObject obj in list)
	        {
	            if (obj != null)
	            {
					float y = obj.transform.position.y;
	                if (y < showCheckHalf && y > -showCheckHalf)
	                {
	                    obj.SetActive(true);
	                }
	                else
	                {
	                    obj.SetActive(false);
	                }
	            }
	        }
	    }    	
    }

    /// <summary>
    /// Uses the same strict y band as ShowCheck; null gives false.
    /// </summary>
    public static bool Show(GameObject obj)
    {
        if (obj == null)
        {
            return false;
        }
        float y = obj.transform.position.y;
        if (y < showCheckHalf && y > -showCheckHalf)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// type selects which offset from the master data applies; an unknown type, null type, null
    /// data or missing child leaves the position unchanged.
    /// </summary>
    public static void DiverOffset(GameObject obj, string tag, DiversData.DiverData dd, string type)
    {
        if (dd != null)
        {
            Transform child = obj.transform.Find(tag);
            if (child != null && type != null)
            {
                if (type == "home")
                {
                    child.gameObject.transform.localPosition = new Vector2(dd.offset_home_w, dd.offset_home_h);
                }
                else if (type == "diverget")
                {
                    child.gameObject.transform.localPosition = new Vector2(0, dd.offset_diverget_h);
                }
                else if (type == "skill_cutin")
                {
                    child.gameObject.transform.localPosition = new Vector2(0, dd.offset_skill_cutin_h);
                }
            }
        }
    }

    /// <summary>
    /// diverID must exist in DiverSets, since the dictionary is indexed directly.
    /// </summary>
    public static void DiverOffset(GameObject obj, string tag, int diverID, string type)
    {
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[diverID];
        DiverOffset(obj, tag, dd, type);
    }

    /// <summary>
    /// bits is a mask: 1 diver, 2 grow_exp, 4 grow_skill, 16 grow_evolve, 64 grow_param. Example:
    /// bits 6 accepts grow_exp or grow_skill. An unknown ID gives false.
    /// </summary>
    public static bool isDiverCategory(int diverID, int bits)
    {
	    if(RootController.Instance.diverData.DiverSets.ContainsKey(diverID) == false){
		    return false;
	    }
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[diverID];
        if ((bits & 1) > 0 && dd.category == "diver")
        {
            return true;
        }
        if ((bits & 2) > 0 && dd.category == "grow_exp")
        {
            return true;
        }
        if ((bits & 4) > 0 && dd.category == "grow_skill")
        {
            return true;
        }
        if ((bits & 16) > 0 && dd.category == "grow_evolve")
        {
            return true;
        }
        if ((bits & 64) > 0 && dd.category == "grow_param")
        {
            return true;
        }
        return false;
    }

    public static bool isParamCategory(int diverID)
    {
	    if(RootController.Instance.diverData.DiverSets.ContainsKey(diverID) == false){
		    return false;
	    }
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[diverID];
        if (dd.category == "grow_param")
        {
            return true;
        }
        return false;
    }

    public static bool IsCategoryDiverIndex(int diverIndex)
    {
        return isDiverCategory(SaveData.DiverIndexToDiverID(diverIndex), 1);
    }

    public static bool IsCategoryDiverID(int diverID)
    {
        return isDiverCategory(diverID, 1);
    }

    /// <summary>
    /// Shows diverList.Count - 1 against CardMax and turns both labels red when the shown count
    /// exceeds the maximum. Example: 102 entries and max 100 show 101/100 in red.
    /// </summary>
    public static void LabelHaveCard(GameObject obj, string tag)
    {
        int index = SaveData.Data.diverList.Count - 1;
        int max = SaveData.Data.CardMax;

        Color col = (index <= max) ? new Color(1, 1, 1, 1) : new Color(1, 0, 0, 1);

        if (tag == null)
        {
            MenuUtil.LabelTextColor(obj, "value", index.ToString(), col);
            string maxText = string.Format("/{0}", max);
            MenuUtil.LabelTextColor(obj, "value_max", maxText, col);
        }
        else
        {
            GameObject child = obj.transform.Find(tag).gameObject;
            MenuUtil.LabelTextColor(child, "value", index.ToString(), col);
            string maxText = string.Format("/{0}", max);
            MenuUtil.LabelTextColor(child, "value_max", maxText, col);
        }
    }

    public static void ReplaceTagToBR(ref string buf)
    {
        buf = ReplaceTagToBR(buf);
    }

    /// <summary>
    /// Converts "&lt;br&gt;" markup to newlines; null passes through unchanged. ReplaceBRToTag
    /// reverses it.
    /// </summary>
    public static string ReplaceTagToBR(string buf)
    {
        if (buf == null)
        {
            return buf;
        }
        return buf.Replace("<br>", "\n");
    }

    public static void ReplaceBRToTag(ref string buf)
    {
        buf = ReplaceBRToTag(buf);
    }

    public static string ReplaceBRToTag(string buf)
    {
        if (buf == null)
        {
            return buf;
        }
        return buf.Replace("\n", "<br>");
    }

    ////////////////////////////////////////////////////////////////////
    public static bool IsShowDiverProfile(int diverIndex, int partyIndex, int memberIndex)
    {
        if (IsCategoryDiverIndex(diverIndex))
        {
            if (!MenuUtil.CheckParty(partyIndex, diverIndex))
            {
                return MenuUtil.CheckPartyJoin(partyIndex, memberIndex, diverIndex);
            }
            else
            {
                int idx = MenuUtil.CheckPartyNomber(partyIndex, diverIndex);
                int id = SaveData.GetPartySetsIndex(partyIndex, memberIndex);
                if (idx != memberIndex && !(idx == 0 && id <= 0))
                {
                    return true;
                }
            }            
        }
        return false;
    }

    ////////////////////////////////////////////////////////////////////
    public static string CutCodeString(string dat)
    {
		// Trims surrounding whitespace; dat must not be null.
		return dat.Trim();
    }

    /// <summary>
    /// True when the input has any non-whitespace character.
    /// </summary>
    public static bool CheckCodeString(string src)
    {
		string dst = CutCodeString(src);

		if(!String.IsNullOrEmpty(dst)){
			return true;
		}
		return false;
    }

    ////////////////////////////////////////////////////////////////////
    public static DiversData.DiverData GetDiverData(int diverIndex)
    {
		// Returns null when the inventory entry's DiverID has no master data, instead of throwing
		// like IsEvolve.
		Dictionary<int, DiversData.DiverData> dic = RootController.Instance.diverData.DiverSets;
        SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(diverIndex);

        if (dic.ContainsKey(dif.DiverID))
        {
            return dic[dif.DiverID];
        }
        return null;
    }

    public static bool IsEvolve(int diverIndex)
    {
        SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(diverIndex);
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[dif.DiverID];
        // Any non-zero evolve value counts as evolvable.
        return (dd.evolve == 0) ? false : true;
    }
    
    public static bool IsGemEvolve(int diverIndex)
    {
        SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(diverIndex);
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[dif.DiverID];
        return (dd.param_promote_evolve_flag == 0) ? false : true;
    }    
    
    /// <summary>
    /// False when level, skill level and overlap are all at their maximum, or when SaveData.IsPig
    /// is true for this diver; otherwise true.
    /// </summary>
    public static bool canPowerup(int diverIndex)
    {
        if (SaveData.IsDiverLevelMax(diverIndex) && SaveData.IsSkillLevelMax(diverIndex) && SaveData.IsDiverOverlapMax(diverIndex))
        {
            return false;
        }
        if (SaveData.IsPig(diverIndex))
        {
            return false;
        }
        return true;
    }

    public static bool IsEvolveDiverID(int diverID)
    {
	    if(RootController.Instance.diverData.DiverSets.ContainsKey(diverID) == false){
		    return false;
	    }
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[diverID];
        return (dd.evolve == 0) ? false : true;
    }

    public static void LabelMoney(GameObject obj, string tag)
    {
        LabelText(obj, tag, SaveData.Data.Money.ToString(), false);
    }

    public static void UpdateNoticeTime()
    {
        // Saves the current server time as a string; the IsUpdateNoticeTime check parses it back
        // with long.Parse.
        SaveData.Data.NoticeUpdateTime = ServerClient.Instance.ServerTime.ToString();
        SaveData.Save();
    }

    /// <summary>
    /// Returns true when nothing is stored or the summary is missing or its RESULT is not 1.
    /// Otherwise true when the server notice time is later than the stored time; with bOverOneDay
    /// also true when the day-of-month differs from now.
    /// </summary>
    public static bool IsUpdateNoticeTime(bool bOverOneDay = false)
    {
		if(!String.IsNullOrEmpty(SaveData.Data.NoticeUpdateTime)
		&& SCAPI_SummaryInfomation.Data != null && SCAPI_SummaryInfomation.Data.RESULT == 1)
		{
			ServerClient s = ServerClient.Instance;
			DateTime time_l = s.GetTimeLocalTime(long.Parse(SaveData.Data.NoticeUpdateTime));
			DateTime time_s = s.GetDateTime(SCAPI_SummaryInfomation.Data.NOTICE_UPDATE_TIME);

			if(((long)(time_s-time_l).Ticks) > 0){
				return true;
			}

			if(bOverOneDay){
				DateTime time_n = s.GetTimeLocalTime(s.ServerTime);

				// Only the Day field is compared, not month or year.
				if(time_l.Day == time_n.Day){
					return false;
				}
				return true;
			}
			return false;
		}
		return true;
    }

    public static void UpdateMissionClosePopupUpdateTime()
    {
        SaveData.Data.missionClosePopupUpdateTime = ServerClient.Instance.ServerTime.ToString();
        SaveData.Save();
    }

    /// <summary>
    /// Same rule as IsUpdateNoticeTime but with its own stored time, still compared against
    /// NOTICE_UPDATE_TIME.
    /// </summary>
    public static bool IsUpdateMissionClosePopupUpdateTime(bool bOverOneDay = false)
    {
		if(!String.IsNullOrEmpty(SaveData.Data.missionClosePopupUpdateTime)
		&& SCAPI_SummaryInfomation.Data != null && SCAPI_SummaryInfomation.Data.RESULT == 1)
		{
			ServerClient s = ServerClient.Instance;
			DateTime time_l = s.GetTimeLocalTime(long.Parse(SaveData.Data.missionClosePopupUpdateTime));
			DateTime time_s = s.GetDateTime(SCAPI_SummaryInfomation.Data.NOTICE_UPDATE_TIME);

			if(((long)(time_s-time_l).Ticks) > 0){
				return true;
			}

			if(bOverOneDay){
				DateTime time_n = s.GetTimeLocalTime(s.ServerTime);

				if(time_l.Day == time_n.Day){
					return false;
				}
				return true;
			}
			return false;
		}
		return true;
    }

    /// <summary>
    /// Entries are inventory indexes; returns true on the first diver whose rarity + 1 is at least
    /// 3, that is a rarity of 2 or more.
    /// </summary>
    public static bool CheckListInRareDiver (List<int> diver_id_list){
		foreach(int diver_index in diver_id_list) 
		{
			SaveData.DiverInfo dif = SaveData.GetDiverInfoIndex(diver_index);
			DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[dif.DiverID];
			
			if (dd.rarity + 1 >= 3) 
			{
				return true;
			}
		}
		return false;
	}

    public static void SetItemIcon(GameObject obj, string tag, string itemName, string frameName, string bgName, Color color, int depth = -1, int dimensions = -1)
    {
	    // The tagged child must hold a PrefabInstantiateHelper; Instantiate creates the icon
	    // prefab before it is read.
	    PrefabInstantiateHelper p = obj.transform.Find(tag).gameObject.GetComponent<PrefabInstantiateHelper>();
	    p.Instantiate();
        ItemIcon ic = p.PrefabInstance.GetComponent<ItemIcon>();
        ic.SetIcon(itemName, frameName, bgName, color);
        
        if(depth > 0){
            // Stacks four icon layers on consecutive depths from depth down to depth - 3.
            ic.SetDepth(depth, depth-1, depth-2, depth-3);
        }
        
        if(dimensions > 0){
            ic.SetDimensions(dimensions, dimensions);
        }
        
        if(itemName.Contains("gacha_ticket_base")){
            GameObject effect = NGUITools.AddChild(ic.gameObject, Resources.Load(itemName) as GameObject);
            if(dimensions > 0){
                // Scales the effect relative to 96 so it matches the icon size. Example:
                // dimensions 48 gives scale 0.5.
                float scale = ((float)dimensions)/96.0f;
                effect.transform.localScale = new Vector3(scale, scale, scale);
            }
            // The effect prefab must contain a "bg" child with a UISprite, tinted with the icon
            // color.
            effect.transform.Find("bg").GetComponent<UISprite>().color = color;
        }
    }
}
