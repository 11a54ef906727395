/*
 * Changes an enemy's element with a one-second shader crossfade from its current image to a new
 * one, a blinking pulse and a sound, then updates the element display through a queued field
 * event. The image ID comes from param, and 0 keeps the current image; the new element is stored
 * on the enemy at once, while the displayed element changes only after the tween ends.
 */
using UnityEngine;
using Gallerex.Sdk.Util;
using System.Collections;

public class EnemyAttackElementChange : EnemyAttack
{
	private int enemyGUID;
	private ELEMENT changeElement;
	private int imageID;
	private Material myMaterial;

	public EnemyAttackElementChange()
	{
		var shader = Shader.Find ("Custom/enemy_element_change");
		this.myMaterial = new Material (shader);
	}

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		this.enemyGUID     = enmy_guid;
		this.changeElement = elem;
		this.imageID       = param;
	}

	public override void SetEnemyAttackStart()
	{
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(this.enemyGUID);
		
		// 表示変更して、パズル周りの情報を変更。
		Texture texture = null;
		bool finished = false;
		// 画像差し替え
		enemy.ImageID = this.imageID;
		// _MainTex holds the current image and _SubTex the target; the _Rate tween from 0 to 1
		// blends between them.
		enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetTexture("_MainTex", enemy.enemy_disp.Texture.mainTexture);
		if(this.imageID != 0) {
			// The texture arrives asynchronously; if loading is slower than the 1 s tween, texture
			// is still null when onFinished runs, so the load callback assigns it instead.
			UnitySingleton<GameResourceManager>.Instance.LoadTexture("chB_" + this.imageID, delegate() {
				texture = UnitySingleton<GameResourceManager>.Instance.Texture("chB_" + this.imageID);
				enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetTexture("_SubTex", texture);
				if(finished) enemy.enemy_disp.Texture.mainTexture = texture;
			});
		}
		else {
			enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetTexture("_SubTex", enemy.enemy_disp.Texture.mainTexture);
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("element_change", true);
		var tween = TweenValue.Begin(enemy.enemy_disp.Texture.gameObject, 1f, 1f, 0f);
		tween.from = 0f;
		tween.to = 1f;
		enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Rate", 1f);
		enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Blink", 1f);
		enemy.StartCoroutine(AutoBlink(enemy));
		tween.onUpdate.AddListener((x) => {
			enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Rate", x);
		});
		tween.onFinished.Add(new EventDelegate(() => {
			finished = true;
			if(this.imageID != 0 && texture != null) {
				enemy.enemy_disp.Texture.mainTexture = texture;
			}
			// Element sprite updates stay off from the start of the attack until this queued event
			// sets the displayed element and turns them back on.
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((n) => {
				enemy.enemy_disp.SetElement(changeElement);
				enemy.IsElementSpriteUpdate = true;
			}, 0, 20, true, GameFieldObject.GAME_STATUS.NONE);
			enemy.enemy_disp.ShowElementChangeAnimation(enemy.Element, changeElement);
		}));

		// Called before Element is overwritten, so it still receives the old element as its first
		// argument.
		enemy.enemy_disp.SetElementChangeSprite(enemy.Element, changeElement);
		enemy.IsElementSpriteUpdate = false; // 敵補充時に属性を上書きしないように通知

		enemy.Element = changeElement;

	}

	private IEnumerator AutoBlink(EnemyObject enemy)
	{
		// blink follows sin(pi * time) with time growing 0.8 per second, so it stays non-negative
		// until time passes 1, about 1.25 s; _Blink peaks at 2 near 0.625 s and is set to 0 once
		// blink turns negative.
		float blink = 0f;
		float time = 0f;
		yield return new WaitWhile(()  =>
			{
				blink = Mathf.Sin(Mathf.PI * time);
				time += Time.deltaTime * 0.8f;
				enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Blink", blink * 2f);
				return 0 <= blink;
			});
		enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Blink", 0f);

	}

}
