/*
 * Loads effect prefabs from Resources into an id-indexed table and three element-indexed tables,
 * and spawns copies of them under the game's root object. Load must run first, because until then
 * every table slot is null and CreateEffect returns null. CreateEffect picks a prefab by id and
 * reads the element tables for the three movement ids. BlockParticle and CreateEffectToTarget
 * build on CreateEffect, while CreateEffect3D takes a prefab directly. The block and star variants
 * of the enemy-to-life prefab are reached only through their properties.
 */
using UnityEngine;

public class GameFieldEffectManager : SingletonMonoBehaviour<GameFieldEffectManager>
{
    /// <summary>
    /// Each value before MAX indexes pfEffect, and MAX sets that array's length. BLOCK_TO_DIVER,
    /// DIVER_TO_ENEMY and ENEMY_TO_LIFE have slots there too, but CreateEffect reads their prefabs
    /// from the element tables instead.
    /// </summary>
    public enum EFFECT_ID
    {
        PTCL_A,
        PTCL_ENEMY_POISON,
        PTCL_DIVER_POISON,
        COMBO,
        CONNECT,
        RAINBOW_DROP,
        CHANGE,
        BOX,
        COMBO_ADD,
        ENEMY_GUARD_GEM,
        ENEMY_GUARD_BREAK,
        GEM_CHANGE_DUST,
        GEM_LOCK,
        GEM_LOCK_ON,
        GEM_LOCK_BREAK,
		ODSKILL_DIVER_SHIELD,
        BLOCK_TO_DIVER,
        DIVER_TO_ENEMY,
        ENEMY_TO_LIFE,
		HATENA_BOX,

        MAX,
    }

    /// <summary>
    /// Prefabs keyed by EFFECT_ID; any slot that Load does not assign stays null.
    /// </summary>
    private GameObject[] pfEffect = new GameObject[(int)EFFECT_ID.MAX];
    /// <summary>
    /// Indexed by ELEMENT and sized ELEMENT.NUM, so an element value at or past NUM throws when
    /// indexed.
    /// </summary>
    private GameObject[] effectBtoD = new GameObject[(int)ELEMENT.NUM];
    private GameObject[] effectDtoE = new GameObject[(int)ELEMENT.NUM];
    private GameObject effectEtoL;
	private GameObject effectEtoLForBlock;
	private GameObject effectEtoLForStar;
    /// <summary>
    /// Public, so Unity serializes it, but Load overwrites the seven entries it sets.
    /// </summary>
    public GameObject[] effectBreak = new GameObject[(int)ELEMENT.NUM];

    public GameObject[] PfEffect { get { return this.pfEffect; } }
    public GameObject[] EffectBtoD { get { return this.effectBtoD; } }
    public GameObject[] EffectDtoE { get { return this.effectDtoE; } }
    public GameObject[] EffectBreak { get { return this.effectBreak; } }
    public GameObject EffectEtoL { get { return this.effectEtoL; } }
	public GameObject EffectEtoLForBlock { get { return this.effectEtoLForBlock; } }
	public GameObject EffectEtoLForStar { get { return this.effectEtoLForStar; } }

    void Start ()
    {
        
    }

    void Update ()
    {
    
    }

    /// <summary>
    /// Each call reloads the same paths and overwrites the slots. Resources.Load gives null for a
    /// missing path, and the as cast gives null for an asset that is not a GameObject, which leaves
    /// that slot empty for CreateEffect.
    /// </summary>
    public void Load()
    {
        this.pfEffect[(int)EFFECT_ID.PTCL_A] = Resources.Load("ptcl/PtclMoveTargetA") as GameObject;
        this.pfEffect[(int)EFFECT_ID.PTCL_ENEMY_POISON] = Resources.Load("INGame/Enemy_attack_poison") as GameObject;
        this.pfEffect[(int)EFFECT_ID.PTCL_DIVER_POISON] = Resources.Load("INGame/PtclMoveAttack_poison") as GameObject;
        this.pfEffect[(int)EFFECT_ID.COMBO] = Resources.Load("combo_time") as GameObject;
        this.pfEffect[(int)EFFECT_ID.RAINBOW_DROP] = Resources.Load("INGame/Effect_Gem_Rainbow_Drop") as GameObject;
        this.pfEffect[(int)EFFECT_ID.CHANGE] = Resources.Load("INGame/FX_Gem_Change_01") as GameObject;
        this.pfEffect[(int)EFFECT_ID.BOX] = Resources.Load("INGame/get_treasure_root") as GameObject;
        this.pfEffect[(int)EFFECT_ID.COMBO_ADD] = Resources.Load("INGame/fx_combogem_add") as GameObject;
        this.pfEffect[(int)EFFECT_ID.ENEMY_GUARD_GEM] = Resources.Load("chara/osawari_gem_fx") as GameObject;
        this.pfEffect[(int)EFFECT_ID.ENEMY_GUARD_BREAK] = Resources.Load("INGame/fx_osawari_br") as GameObject;
        this.pfEffect[(int)EFFECT_ID.GEM_CHANGE_DUST] = Resources.Load("INGame/Effect_GemChangeDust_001") as GameObject;
        this.pfEffect[(int)EFFECT_ID.GEM_LOCK] = Resources.Load("INGame/Gem_Lock_Obj") as GameObject;
        this.pfEffect[(int)EFFECT_ID.GEM_LOCK_ON] = Resources.Load("INGame/FX_GemLock_ON") as GameObject;
        this.pfEffect[(int)EFFECT_ID.GEM_LOCK_BREAK] = Resources.Load("INGame/FX_GemLock_Break") as GameObject;
		this.pfEffect[(int)EFFECT_ID.ODSKILL_DIVER_SHIELD] = Resources.Load("INGame/FX_ODSkill_Diver_Shield") as GameObject;
        this.pfEffect[(int)EFFECT_ID.HATENA_BOX] = Resources.Load("InGame/Effect_Gem_Hatena_Box") as GameObject;

        this.effectBtoD[(int)ELEMENT.WHITE] = Resources.Load("INGame/PtclMoveTarget_w") as GameObject;
        this.effectBtoD[(int)ELEMENT.RED] = Resources.Load("INGame/PtclMoveTarget_r") as GameObject;
        this.effectBtoD[(int)ELEMENT.BLUE] = Resources.Load("INGame/PtclMoveTarget_b") as GameObject;
        this.effectBtoD[(int)ELEMENT.GREEN] = Resources.Load("INGame/PtclMoveTarget_g") as GameObject;
        this.effectBtoD[(int)ELEMENT.PURPLE] = Resources.Load("INGame/PtclMoveTarget_p") as GameObject;
        this.effectBtoD[(int)ELEMENT.HART] = Resources.Load("INGame/PtclMoveTarget_h") as GameObject;
        this.effectBtoD[(int)ELEMENT.MIZUGI] = Resources.Load("INGame/PtclMoveTarget_7") as GameObject;

        this.effectDtoE[(int)ELEMENT.WHITE] = Resources.Load("INGame/PtclMoveAttack_w") as GameObject;
        this.effectDtoE[(int)ELEMENT.RED] = Resources.Load("INGame/PtclMoveAttack_r") as GameObject;
        this.effectDtoE[(int)ELEMENT.BLUE] = Resources.Load("INGame/PtclMoveAttack_b") as GameObject;
        this.effectDtoE[(int)ELEMENT.GREEN] = Resources.Load("INGame/PtclMoveAttack_g") as GameObject;
        this.effectDtoE[(int)ELEMENT.PURPLE] = Resources.Load("INGame/PtclMoveAttack_p") as GameObject;
        this.effectDtoE[(int)ELEMENT.HART] = Resources.Load("INGame/PtclMoveAttack_h") as GameObject;

        this.effectBreak[(int)ELEMENT.WHITE] = Resources.Load("INGame/FX_Gem_Break_w") as GameObject;
        this.effectBreak[(int)ELEMENT.RED] = Resources.Load("INGame/FX_Gem_Break_r") as GameObject;
        this.effectBreak[(int)ELEMENT.BLUE] = Resources.Load("INGame/FX_Gem_Break_b") as GameObject;
        this.effectBreak[(int)ELEMENT.GREEN] = Resources.Load("INGame/FX_Gem_Break_g") as GameObject;
        this.effectBreak[(int)ELEMENT.PURPLE] = Resources.Load("INGame/FX_Gem_Break_p") as GameObject;
        this.effectBreak[(int)ELEMENT.HART] = Resources.Load("INGame/FX_Gem_Break_h") as GameObject;
        this.effectBreak[(int)ELEMENT.MIZUGI] = Resources.Load("INGame/FX_Gem_Break_m") as GameObject;

        this.effectEtoL = Resources.Load("INGame/PtclMoveTarget_en") as GameObject;
		this.effectEtoLForBlock = Resources.Load("INGame/PtclMoveTarget_en_Block") as GameObject;
		this.effectEtoLForStar = Resources.Load("INGame/PtclMoveTarget_en_Star") as GameObject;
    }

	/// <summary>
	/// Element is read only for BLOCK_TO_DIVER and DIVER_TO_ENEMY. For example, (DIVER_TO_ENEMY, p,
	/// ELEMENT.RED) picks effectDtoE[RED], the PtclMoveAttack_r prefab, while COMBO ignores Element
	/// and uses pfEffect[COMBO].
	/// </summary>
	public GameObject CreateEffect(EFFECT_ID EffectId, Vector3? StartPos = null, ELEMENT Element = ELEMENT.WHITE)
    {
        GameObject effectObj = null;
        GameObject retObj = null;
        switch (EffectId)
        {
            case EFFECT_ID.BLOCK_TO_DIVER:
                effectObj = this.effectBtoD[(int)Element];
                break;
            case EFFECT_ID.DIVER_TO_ENEMY:
                effectObj = this.effectDtoE[(int)Element];
                break;
            case EFFECT_ID.ENEMY_TO_LIFE:
                effectObj = this.effectEtoL;
                break;
            default:
                effectObj = this.PfEffect[(int)EffectId];
                break;
        }

        // A null prefab gives a null return, so a caller that dereferences the result needs Load
        // to have filled that slot.
        if (effectObj != null)
        {
            retObj = Instantiate(effectObj, Vector3.zero, Quaternion.identity) as GameObject;
            // The object is parented before it is placed, and the position set below is in world
            // space, so the root's transform does not shift StartPos.
            retObj.transform.parent = GameSystem.Instance.RootGameObject.transform;
            // A null StartPos puts the copy at the world origin.
            retObj.transform.position = StartPos != null ? (Vector3)StartPos : Vector3.zero;
        }
        return retObj;
    }

    // エフェクトを発生させる
    public void BlockParticle(int x, int y, EFFECT_ID effectID = EFFECT_ID.CHANGE)
    {
        // The effect spawns at the world origin, then localPosition is overwritten, so the grid
        // point is taken relative to the root object rather than world space.
        GameObject newObj1 = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(effectID, null);
        newObj1.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
        // Scale is reset to one whatever the prefab's own scale is.
        newObj1.transform.localScale = Vector3.one;
    }

	public PtclMoveTarget CreateEffectToTarget(EFFECT_ID EffectId, Vector3 StartPos, Vector3 TargetPos, ELEMENT Element = ELEMENT.WHITE, System.Action FinishCallback = null)
    {
		GameObject obj = CreateEffect(EffectId, StartPos, Element);
        // The prefab must carry a PtclMoveTarget component and CreateEffect must return non-null,
        // or these lines throw; the target position and callback are then handed to that
        // component.
        PtclMoveTarget ptcl = obj.GetComponent<PtclMoveTarget>();
        ptcl.TargetPos = TargetPos;
        ptcl.FinishCallback = FinishCallback;
        return ptcl;
    }

	public GameObject CreateEffect3D(Vector3 pos, GameObject eff)
	{
		// The copy is made at the prefab's own z, and setting transform.parent keeps world
		// position, so the next line changes only x and y. For example, a prefab at z 5 with pos
		// (1, 2, 0) ends at world (1, 2, 5).
		GameObject obj = Instantiate(eff, new Vector3(0f, 0f, eff.transform.position.z), Quaternion.identity) as GameObject;
		obj.transform.parent = GameSystem.Instance.RootGameObject.transform;
		obj.transform.position = new Vector3(pos.x, pos.y, obj.transform.position.z);
		return obj;
	}
}
