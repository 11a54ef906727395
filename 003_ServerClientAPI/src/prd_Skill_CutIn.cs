/*
 * Fills the texts and images of the battle cut-ins and starts each by setting an Animator trigger:
 * leader, goddess, enemy, diver and overdive, plus combo cut-ins. The Animator is fetched in
 * Start, so the methods that set triggers rely on Start having run. The enemy-with-image cut-in
 * waits for its texture to load before triggering, and each combo cut-in is spawned as a new child
 * from a prefab.
 */
using UnityEngine;
using Gallerex.Sdk.Util;

public class prd_Skill_CutIn : MonoBehaviour {

	[SerializeField]
	private UITexture			leaderSkillCharacterUITexture;

	[SerializeField]
	private UILabel				leaderSkillNameUILabel;

	[SerializeField]
	private UILabel				leaderSkillEfficacyUILabel;

	[SerializeField]
	private UITexture			goddessImageUITexture;

	[SerializeField]
	private UILabel				goddessSkillNameUILabel;

	[SerializeField]
	private UILabel				enemySkillNameUILabel;

	[SerializeField]
	private UILabel				enemySkillWithImageNameUILabel;

	[SerializeField]
	private UITexture			enemySkillWithImageTexture;

	[SerializeField]
	private prd_Skill_Cutin.DiverAllRoot diverAllRoot;

	[SerializeField]
	private GameObject comboCutInPrefab;

	[SerializeField]
	private GameObject comboCutInRootGameObject;

	[Header("OverDiveSkill")]
	[SerializeField]
	private UILabel labelOverDiveSkill;

	[SerializeField]
	private ParticleSystem particleOverDiveSkill_Sheild;



	private Animator			animator;




	void Start ()
	{
		this.animator			= this.GetComponent<Animator>();
	}



	void Update ()
	{
	
	}



	public void StartLeaderSkillCutIn (bool leader, ELEMENT skillElement, Texture leaderDiverFaceImage, string name, string efficacy, int diverId)
	{
		this.leaderSkillCharacterUITexture.mainTexture				= leaderDiverFaceImage;
		this.leaderSkillNameUILabel.text							= name;
		this.leaderSkillEfficacyUILabel.text						= efficacy;

		// Set ahead of the trigger so the element's numeric value is in place when the trigger
		// fires.
		this.animator.SetInteger("ls_atr", (int)skillElement);

		this.animator.SetTrigger( leader ? "ls_player"	: "ls_friend" );
	}
	public void StartGoddessSkillCutIn (Texture goddessFaceImage, string skillName)
	{
		this.goddessSkillNameUILabel.text							= skillName;
		this.goddessImageUITexture.mainTexture						= goddessFaceImage;

		this.animator.SetTrigger("goddess_play");
	}



	public void StartEnemySkillCutIn (string skillName)
	{
		this.enemySkillNameUILabel.text									= skillName;
		this.animator.SetTrigger("enemy_skill");
	}



	public void StartEnemySkillWithImageCutIn (string skillName, string image)
	{
		this.enemySkillWithImageNameUILabel.text							= skillName;
		
		// The trigger fires only in the load callback, after the texture is assigned; until then
		// only the name label changes.
		UnitySingleton<GameResourceManager>.Instance.LoadTexture(image, 
		                                                         delegate () {
			this.enemySkillWithImageTexture.mainTexture							= UnitySingleton<GameResourceManager>.Instance.Texture(image);
			this.animator.SetTrigger("enemy_skill_with_image");
		});
	}



	public void StartDiverSkillCutIn (ELEMENT diverElement, string skillName, Texture diverImage, int diverId)
	{
		// DiverSets is indexed by diverId and supplies the vertical cut-in offset and the voice
		// data.
		var diverSource = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverId];
		
		this.diverAllRoot.SetupCutIn(diverElement, skillName, diverImage
		                             , new Vector2(0.0f, diverSource.offset_skill_cutin_h), diverId);
		
		if (diverSource.voice_enable_flag)
		{
			// Int Range excludes its top, so any voice_skill entry can be chosen; the index and a
			// name built from diverId go to PlayVoice.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(UnityEngine.Random.Range(0, diverSource.voice_skill.Count), string.Format("voice_diver_{0}_skill", diverId));
		}
		
		this.animator.SetTrigger("d_skill_play");
	}
	
	
	public void StartComboCutIn (float comboValue){
		// Each call adds a new child under the combo root and gives it the prefab's layer.
		var cutIn = NGUITools.AddChild(this.comboCutInRootGameObject, this.comboCutInPrefab);
		
		MenuUtil.SetLayer(cutIn, this.comboCutInPrefab.layer);
		
		prd_combo combo = cutIn.GetComponent<prd_combo>();
		combo.SetComboRate(comboValue);
	}


	public void StartOverDiveSkillCutIn (string name)
	{	
		// The label is optional and skipped when unassigned; the trigger still fires.
		if (this.labelOverDiveSkill)
		{
			this.labelOverDiveSkill.text = name;
		}
		this.animator.SetTrigger("overdive_play");
	}

	public void StartOverDiveSkillCutInParticle ()
	{	
		this.particleOverDiveSkill_Sheild.Emit (1);
	}
}
