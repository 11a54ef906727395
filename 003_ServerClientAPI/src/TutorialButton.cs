/*
 * Steers a tutorial tap onto one UI object. The sibling EventObject starts an event with a tag,
 * and StartEvent resolves that tag to a GameObject. StartEvent then gives the object a UIPanel if
 * it lacks one, moves it onto this component's layer and enlarges every BoxCollider beneath it.
 * EventManager later calls delegate_end, which only clears eventActive; Update sees that, restores
 * layers, panels and collider sizes, then invokes the EventObject callback. If the target can't be
 * found yet, Update retries StartEvent every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialButton : MonoBehaviour
{

    //***********************************************************
    // WORK系 
    //***********************************************************
    public enum SEQ
    {
        IDLE,		// 待機
        /// <summary>
        /// ACTIVE_WAIT means the target was not found and StartEvent is retried each frame; ACTIVE
        /// waits for delegate_end; END means cleanup is done and Update does nothing more.
        /// </summary>
        ACTIVE_WAIT,
        ACTIVE,
        END,
    }

    /// <summary>
    /// Saved state for one target, read by ResetLayer: its original layer, and whether StartEvent
    /// added its UIPanel. depth keeps a positive depth the panel already had.
    /// </summary>
    public class eventObject
    {
        public GameObject obj;
        public int layer;
        public bool createPanel;
        public int depth;
    }

    /// <summary>
    /// Starts at IDLE, the default enum value, in which Update does nothing until StartEvent runs.
    /// </summary>
    private SEQ Seq;
    public List<eventObject> layerObjectList = new List<eventObject>();
    private string startTag;
    /// <summary>
    /// True from StartEvent until delegate_end; Update restores the target when this turns false in
    /// ACTIVE.
    /// </summary>
    private bool eventActive;

    //***********************************************************
    // 通常系
    //***********************************************************

    // ターゲットとなるコライダーを一時退避するリスト
    private List<Vector3> targetColliderSizeList = new List<Vector3>();
    // コライダーの大きさ(XY)
    private BoxCollider[] targetColliders;
    /// <summary>
    /// Every BoxCollider under the target is stretched to this size in X and Y, with Z set to 1,
    /// and its original size is put back at the end.
    /// </summary>
    private const int MAX_COLLIDER_SIZE = 99999;

    /// <summary>
    /// Needs an EventObject on the same GameObject; setting its callBackStart is how StartEvent
    /// receives a tag.
    /// </summary>
    void Awake()
    {
        EventObject script = base.gameObject.GetComponent<EventObject>();
        script.callBackStart = StartEvent;
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// canTapTutorialButtons follows this component's enabled state: true while enabled, false once
    /// disabled.
    /// </summary>
    void OnEnable()
    {
        SingletonMonoBehaviour<EventManager>.Instance.canTapTutorialButtons = true;
    }

    void OnDisable()
    {
        SingletonMonoBehaviour<EventManager>.Instance.canTapTutorialButtons = false;
    }

    /// <summary>
    /// Registered as EventManager.EventEnd by StartEvent; param is ignored. It turns off the
    /// "btn_guide" bool on the manager's event object, if there is one, and drops eventActive so
    /// the next Update restores the target.
    /// </summary>
    void delegate_end(int param)
    {
        GameObject obj = SingletonMonoBehaviour<EventManager>.Instance.EventObject();
        if (obj != null)
        {
            MenuUtil.SetBool(obj, null, "btn_guide", false);
        }

        eventActive = false;
        SingletonMonoBehaviour<EventManager>.Instance.ClearEventCallback();
    }

    //***********************************************************
    // 共通処理
    //***********************************************************
    void StartEvent(string tag)
    {
        Seq = SEQ.ACTIVE;
        eventActive = true;
        GameObject target = null;

        // A tag of "8" becomes btnList[8], which is "scroll/container,3". Negative numbers fail
        // the > -1 test and are looked up as names, and an index past the array end throws.
        int tAG_ID = -1;
        if (int.TryParse(tag, out tAG_ID) && tAG_ID > -1)
        {
            TutorialButtonList a = base.gameObject.GetComponent<TutorialButtonList>();
            tag = a.btnList[tAG_ID];
        }

        // With a comma, the first part is found by name and the second is a child index, so
        // "scroll/container,3" gives child 3 of scroll/container. Parts after the second are
        // ignored.
        string[] guests = tag.Split(',');
        if (guests.Length > 1)
        {
            //親オブジェクトの取得
            Transform trans = GameObject.Find(guests[0]).GetComponent<Transform>();
            target = trans.GetChild(int.Parse(guests[1])).gameObject;
        }
        else
        {
            target = GameObject.Find(tag);
        }

        // The resolved name, not the index, is kept, so each retry from Update looks up the same
        // name.
        if (target == null)
        {
            startTag = tag;
            Seq = SEQ.ACTIVE_WAIT;
            return;
        }

        if (null != target)
        {
            setPointer(target.transform.localPosition);
        }

        // A target without a UIPanel is deactivated, given one, and reactivated only after its
        // depth is set.
        bool create = target.GetComponent<UIPanel>() == null ? true : false;
        if(create)
        {
            target.SetActive(false);
        }

        eventObject layer_obj = new eventObject();
        if (create)
        {
            target.AddComponent<UIPanel>();
        }
        UIPanel panel = target.GetComponent<UIPanel>();

        // A panel at depth 0 or below is raised to 1. It is flagged createPanel only when it was
        // added here, so ResetLayer destroys only panels that did not exist before.
        if (panel.depth <=0)
        {
            panel.depth = 1;
            layer_obj.createPanel = create;
        }
        else
        {
            layer_obj.depth = panel.depth;
            layer_obj.createPanel = false;
        }

        if (create)
        {
            target.SetActive(true);
        }

        // The original layer is saved before MenuUtil.SetLayer moves the target, so ResetLayer can
        // put it back.
        layer_obj.layer	= target.layer;
        MenuUtil.SetLayer(target, base.gameObject.layer);
        SingletonMonoBehaviour<EventManager>.Instance.EventEnd = delegate_end;
        layer_obj.obj = target;
        layerObjectList.Add(layer_obj);

        // Sizes are stored in the same order as targetColliders, and Update restores them pairwise
        // by index.
        targetColliders = target.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider coli in targetColliders)
        {
            targetColliderSizeList.Add(coli.size);
            coli.size = new Vector3(MAX_COLLIDER_SIZE, MAX_COLLIDER_SIZE, 1);
        }
    }

    /// <summary>
    /// Splits eventData.pos on ',' and each entry on ':'. For every entry whose first field is
    /// "PR", it shifts the event object's "pointer" child by the target's local X and Y. For
    /// example, pointer (10,0) with target (100,-40) ends at (110,-40), and z becomes 0 because a
    /// Vector2 is assigned.
    /// </summary>
    void setPointer(Vector3 vec)
    {
        EventManager eventManager = SingletonMonoBehaviour<EventManager>.Instance;

        if (eventManager.eventData.pos != null)
        {
            if (eventManager.eventObject != null)
            {
                string[] ary = eventManager.eventData.pos.Split(',');
                for (int i = 0; i < ary.Length; i++)
                {
                    string[] element = ary[i].Split(':');
                    if (element[0] == "PR")
                    {
                        Transform trans = eventManager.eventObject.transform.Find("pointer");
                        trans.localPosition = new Vector2(trans.localPosition.x + vec.x, trans.localPosition.y + vec.y);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys only the UIPanels that StartEvent added, returns every saved object to its original
    /// layer, then empties the list.
    /// </summary>
    void ResetLayer()
    {
        foreach (eventObject obj in layerObjectList)
        {
            if (obj.createPanel)
            {
                if (obj.obj != null)
                {
                    UIPanel panel = obj.obj.GetComponent<UIPanel>();
                    DestroyObject(panel);
                }
            }
            if (obj.obj != null)
            {
                MenuUtil.SetLayer(obj.obj, obj.layer);
            }
        }
        layerObjectList.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        switch (Seq)
        {
            case SEQ.ACTIVE_WAIT:
                StartEvent(startTag);
                break;
            case SEQ.ACTIVE:
                if (!eventActive)
                {
                    // Layers and panels are restored before the callback runs, and collider sizes
                    // after it, before moving to END.
                    ResetLayer();
                    EventObject eventObj = base.GetComponent<EventObject>();
                    if (eventObj.callBack != null)
                    {
                        eventObj.callBack(eventObj.callBackParam);
                    }
                    if (targetColliders != null)
                    {
                        for (int i = 0; i < targetColliders.Length; i++)
                        {
                            targetColliders[i].size = targetColliderSizeList[i];
                        }
                    }
                    targetColliders = null;
                    targetColliderSizeList.Clear();
                    Seq = SEQ.END;
                }
                break;
        }
    }

}
