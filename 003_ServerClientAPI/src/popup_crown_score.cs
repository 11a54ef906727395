/*
 * A popup showing three scores beside crown icons. Initialize picks the title text and which of
 * two icon sets to show from the episode id, formats the scores, and routes the OK button to
 * OnClickOkButton. Open and Close drive the Animator "switch" bool. Close starts a coroutine that
 * invokes OnClose only after 0.5 s, so callers see the close event late.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class popup_crown_score : MonoBehaviour {
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel score1Label;

	[SerializeField]
	private UILabel score2Label;

	[SerializeField]
	private UILabel score3Label;

	[SerializeField]
	private ButtonObject okButton;

	[SerializeField]
	private UnityEngine.Animator animator;

	[SerializeField]
	private List<UISprite> crownIconList = new List<UISprite>();

	[SerializeField]
	private List<UISprite> crownEP2IconList = new List<UISprite>();

	public System.Action OnClickOkButton;

	public System.Action OnClose;

	public void Initialize(int episodeId, int score1, int score2, int score3) {
		// Only episode 1 uses the first title and icon list. Any other id, including 0, gets the
		// episode 2 title and icons.
		if( episodeId == 1 ) {
			this.titleLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "popup_crown_score_title" );
            foreach( UISprite sprite in this.crownIconList ) {
                sprite.gameObject.SetActive( true );
            }
            foreach( UISprite sprite in this.crownEP2IconList ) {
                sprite.gameObject.SetActive( false );
            }
        }
		else {
			this.titleLabel.text = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "popup_crown_score_title_episode2" );
            foreach( UISprite sprite in this.crownIconList ) {
                sprite.gameObject.SetActive( false );
            }
            foreach( UISprite sprite in this.crownEP2IconList ) {
                sprite.gameObject.SetActive( true );
            }
        }

		// "#,0" adds group separators and keeps at least one digit, using the current culture.
		// Under en-US, 1234567 becomes "1,234,567" and 0 becomes "0".
		this.score1Label.text = score1.ToString( "#,0" );
		this.score2Label.text = score2.ToString( "#,0" );
		this.score3Label.text = score3.ToString( "#,0" );

		// The delegate reads OnClickOkButton at click time, so a handler set after Initialize is
		// still used.
		this.okButton.callBack = delegate(int _, int __) {
			this.OnClickOkButton.Call();
		};
	}

	public void Open() {
		this.animator.SetBool( "switch", true );
	}

	public void Close() {
		this.animator.SetBool( "switch", false );
		this.StartCoroutine( CloseIEnumerator() );
	}

	private IEnumerator CloseIEnumerator() {
		yield return new WaitForSeconds(0.5f);
		this.OnClose.Call();
	}
}
