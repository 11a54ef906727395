/*
 * Plays a frame-counted logo sequence: it shows the "free_buy" object, switches it off after
 * showCount frames, waits fadeCount frames, then changes to the "MpTitle" scene.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
	enum SEQ
	{
		IDLE = 0,
		SHOW,
		FADE,
	}
	SEQ seq;
	int seqCount;
	
	public int showCount = 150;
	public int fadeCount = 30;
	
	GameObject logo_root;
	
	void Awake()
	{
		this.seq = SEQ.IDLE;
		this.logo_root = GameObject.Find( "free_buy" );
		AdjustSDKManager.Start();
	}
	
	void Start()
	{
		MenuUtil.SetBool( this.logo_root, null, "switch", true );
		this.seqCount = this.showCount;
		this.seq = SEQ.SHOW;
	}
	
	// Update is called once per frame
	void Update () {
		switch ( this.seq )
		{
		case SEQ.SHOW:
			// This counts Update calls, so a showCount of 150 lasts 150 frames; zero or less ends
			// this state on the first call.
			if ( --this.seqCount <= 0 )
			{
				MenuUtil.SetBool( this.logo_root, null, "switch", false );
				this.seqCount = this.fadeCount;
				this.seq = SEQ.FADE;
			}
			break;
			
		case SEQ.FADE:
			if ( --this.seqCount <= 0 )
			{
				// Going IDLE first keeps the scene change from being requested again on later
				// frames.
				this.seq = SEQ.IDLE;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
			}
			break;
		}
	}
}
