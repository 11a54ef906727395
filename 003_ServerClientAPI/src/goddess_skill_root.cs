/*
 * Shows the goddess skill cut-in. Setup loads the texture named evB_ with the id zero-padded to
 * four digits, and StartAnimation sets the Animator speed and parameters and resets the turn label
 * to 3.
 */
using UnityEngine;

public class goddess_skill_root : MonoBehaviour {

	[SerializeField] private UITexture goddessImageUITexture;
	[SerializeField] private UILabel turnCountUILabel;
	
	private Animator animator;

	// Use this for initialization
	void Start () {
		this.animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>初期化</summary>
	public void Setup( int goddessId ) {
		string resource_id = string.Format("evB_{0:D4}", goddessId);
		GameResourceManager.Instance.LoadTexture(resource_id, delegate() { 
			this.goddessImageUITexture.mainTexture = GameResourceManager.Instance.Texture(resource_id);
		});
	}
	
	/// <summary>アニメーションの開始</summary>
	/// <param name='adventCount'>
	/// ※出現回数
	/// </param>
	public void StartAnimation( int adventCount ) {
		// Speed rises by 0.2 per appearance, from 1.0 at count 0 to 1.8 at count 4; any other
		// count, including 5 and above, plays at 2.0.
		switch( adventCount ) {
		case 0:
			this.animator.speed = 1.0f;
			break;
		case 1:
			this.animator.speed = 1.2f;
			break;
		case 2:
			this.animator.speed = 1.4f;
			break;
		case 3:
			this.animator.speed = 1.6f;
			break;
		case 4:
			this.animator.speed = 1.8f;
			break;
		default:
			this.animator.speed = 2.0f;
			break;
		}
		

		// goddes_adv is set for every count except 0.
		this.animator.SetBool("goddes_adv", adventCount == 0 ? false : true);
		this.animator.SetBool("chain", false);
		this.animator.SetTrigger("show");
		this.turnCountUILabel.text = "3";
	}
}
