/*
 * Moves a particle effect from its spawn point toward a randomly jittered target and reports hits
 * through callbacks. Start fixes the start point, offsets the target and picks a drift multiplier.
 * It can hold the particles stopped until a delay runs out. Update then places the particles each
 * frame and fires the callbacks at callbackFrame or when the particles die.
 */
using UnityEngine;

//移動攻撃飛ばす
public class PtclMoveTarget : MonoBehaviour {

	[HideInInspector][SerializeField]
	public delegate void callbackHit(Vector3 pos,CheckedLong point,int param);// dlg

	//移動ワープ
	ParticleSystem ps;

	Vector3 startPos;
	[HideInInspector][SerializeField]
	public int			callBackParam;
	[HideInInspector][SerializeField]
	public callbackHit	callBack;
	[HideInInspector][SerializeField]
	public bool dmg = true;
	public int AttackPointSub = 0;
	[HideInInspector][SerializeField]
	public callbackHit callBackSub;

	private System.Action finishCallback;
	public System.Action FinishCallback
	{
		get
		{
			return finishCallback;
		}
		set
		{
			finishCallback = value;
		}
	}

	public Vector3 TargetPos = new Vector3(0.0f, 0.0f, 0.0f);
	public CheckedLong AttackPoint = 0;

	private float r_rate = 1.0f;
	public float random_circle = 1.0f;
	public float random_min = 0.8f;
	public float random_max = 1.2f;

	public float moveRate = 0;
	public float moveDx = 0;

	public int callbackFrame = 0;
	public bool isNotMove = false;
	private int activeFrame;

	public float delay    = 0.0f;
	private Animator anim = null;

	void Start () {
		ps = gameObject.GetComponent<ParticleSystem>();

		startPos = this.transform.position;
		// Start z is taken from the target so the interpolation stays in the target's depth plane.
		startPos.z = TargetPos.z;

		r_rate = Random.Range(random_min, random_max);

		Vector2 rand_pos = Random.insideUnitCircle * random_circle;
		Vector3 v3_rand_pos = new Vector3( rand_pos.x , rand_pos.y , 0.0f);
		// Target is shifted by a random point inside a circle of radius random_circle.
		TargetPos = TargetPos + v3_rand_pos;

		activeFrame = 0;

		if ( delay > 0.0f ) {
			ps.Stop();
			anim = GetComponent< Animator >();
			if ( null != anim ) {
				anim.SetBool( "Stop" , true );
			}
		}
		// Overwrites any inspector value: 30 frames scaled by the time multiplier, truncated, so
		// 1.5 gives 45.
		callbackFrame = (int)(30 * TimeScaleController.Instance.getMulTime());
	}
	
	void Update () {
		// The delay only counts down while the particles are stopped.
		if( delay > 0.0f && ps.isStopped ) {
			delay -= Time.deltaTime;

			if( delay <= 0.0f ) {
				delay = 0.0f;
				ps.Play();
				if ( null != anim ) {
					anim.SetBool( "Stop" , false );
				}
			}
			else {
				return;
			}
		}

		if( isNotMove == false ) {
			// moveRate is never changed here; clamping keeps the position between start and
			// target.
			float rate = Mathf.Clamp( moveRate , 0.0f , 1.0f );
			Vector3 pos = Vector3.Lerp( startPos , TargetPos , rate );
			pos.x += moveDx * r_rate;
			ps.transform.position = pos;
		}

		if( ps && ( ps.IsAlive() == false )) {
			if( callBack != null ) { 
				callBack( ps.transform.position, AttackPoint,callBackParam);
			}
			if( callBackSub != null ) { 
				callBackSub( ps.transform.position, AttackPointSub,callBackParam);
			}
			Destroy ( this.gameObject );
		}

		if( callbackFrame != 0 ) {
			activeFrame++;
			// Equality means this fires once, and callbacks are then nulled so particle death does
			// not repeat them.
			if( activeFrame == callbackFrame ) {
				if( callBack != null ) { 
					callBack( ps.transform.position,AttackPoint,callBackParam);
					callBack = null;
				}
				if( callBackSub != null ) { 
					callBackSub( ps.transform.position,AttackPointSub,callBackParam);
					callBackSub = null;
				}
				// FinishCallback is only invoked on this frame path, never when the particles die.
				if( FinishCallback != null ) { 
					FinishCallback();
					FinishCallback = null;
				}
			}
		}
	}
}
