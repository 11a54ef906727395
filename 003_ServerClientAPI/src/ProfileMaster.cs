/*
 * Defines profile rows keyed by an int id and a generic ScriptableObject master that saves rows as
 * a list and rebuilds a lookup dictionary after deserialize, in the same way as EventMasterBase.
 * Concrete masters bind it to diver, leader skill, over-dive skill and skill rows. GetOrDefault
 * returns the row for an id, or a shared static dummy on a miss. The diver row rebuilds its voice
 * lists from fixed slots in its OnBeforeSerialize hook, which the master's own empty
 * OnBeforeSerialize never calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// プロフィールマスタの派生元クラス.
/// </summary>

[Serializable]
public abstract class ProfileData
{
	//共通で追加するパラメータ
	public int id;				//Dictionaryアクセス用のkeyにもなる

	//派生用のデータを他に足せるように派生クラス出来る様にしておく
	protected ProfileData(){}

	/*
	 * シリアライズ直前に呼ばれるイベント
	 * データが編集されて問題が無いかチェックする
	 */
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public virtual void OnBeforeSerialize(){}

}

public class ProfileMaster<T> : ScriptableObject, ISerializationCallbackReceiver where T : ProfileData, new()
{

	/// <summary>
	/// Not serialized; only list is saved, and dic is rebuilt from it in OnAfterDeserialize.
	/// </summary>
	[NonSerialized]
	public Dictionary<int, T> dic = new Dictionary<int, T>();

	[SerializeField]
	List<T> list = new List<T>();
	public static T dummy = new T();

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
		dic = new Dictionary<int, T>();

		//【メモ】ナルホド。Unityのシリアライザは、ディクショナリが苦手と見て良さそうですな、と……！
		// core#3540 undefined対応
		foreach( T param in list )
		{
			if( null != param )
			{
				// Null rows are skipped and a repeated id keeps the later row, e.g. two rows with
				// id 5 leave the second in dic.
				dic[ param.id ] = param;
			}
		}
	}
	
	/// <summary>
	/// 該当データを取得する.存在しない場合はデフォルトの情報を返す.
	/// </summary>
	/// <returns>The or default.</returns>
	/// <param name="id">Identifier.</param>
	public T GetOrDefault(int id){
		// dummy is one static instance per T, so a change made to a returned default is seen by
		// every later miss.
		return (this.dic.ContainsKey(id))? this.dic[id]:dummy;
	}
};


public class ProfileMaster_Diver : ProfileMaster<ProfileData_Diver>
{
	public ProfileMaster_Diver(){
		
	}
}

//=========================================================================
//ダイバー情報データ格納クラス.
//=========================================================================
[Serializable]
public class ProfileData_Diver : ProfileData
{
	/// <summary>
	/// String fields start as empty strings rather than null.
	/// </summary>
	public string profile_text = string.Empty;
	public string info_words = string.Empty;
	public int image_id;
	public int face_id;
	public int leader_cutin_id;
	public int offset_home_h;
	public int offset_home_w;
	public int offset_diverget_h;
	public int offset_skill_cutin_h;

	//ホーム画面のセリフ
	public string home_words1 = string.Empty;
	public string home_words2 = string.Empty;
	public string home_words3 = string.Empty;
	public string home_words4 = string.Empty;
	public string character_voice = string.Empty;

	//バトル中通常スキルボイス
	//0:複数回スキルを１回使用時
	//1:1:通常スキルを複数使用時(EX2回目以上のEXスキルもこちら)
	//2:複数のスキルを発動（ラスト用）
	private string voice_skill1;
	private string voice_skill2;
	private string voice_skill3;
	/// <summary>
	/// Rebuilt in OnBeforeSerialize from the three private slots, keeping only non-empty ones in
	/// order, so gaps close up: slots "a", "", "c" give ["a","c"] and "c" moves to index 1.
	/// </summary>
	public List<string> voice_skill = new List<string> ();

	//プロフィールボイス
	private string voice_profile1;
	private string voice_profile2;
	private string voice_profile3;
	/// <summary>
	/// Built the same way from the three profile slots.
	/// </summary>
	public List<string> voice_profile = new List<string> ();

	//プロフィールスキル音源
	public string character_bgm = string.Empty;
	public string illustrator = string.Empty;

	//エディタからの直接編集が禁止なので
	public override void OnBeforeSerialize (){

		//スキルボイス
		this.voice_skill.Clear ();
		// The list is cleared first so repeated calls do not pile up entries; calls to this hook
		// are dropped in builds without UNITY_EDITOR, since the base declaration is Conditional.
		if (!string.IsNullOrEmpty (this.voice_skill1))
			this.voice_skill.Add(this.voice_skill1);
		if (!string.IsNullOrEmpty (this.voice_skill2))
			this.voice_skill.Add(this.voice_skill2);
		if (!string.IsNullOrEmpty (this.voice_skill3))
			this.voice_skill.Add(this.voice_skill3);

		//プロフィールボイス
		this.voice_profile.Clear ();
		if (!string.IsNullOrEmpty (this.voice_profile1))
			this.voice_profile.Add(this.voice_profile1);
		if (!string.IsNullOrEmpty (this.voice_profile2))
			this.voice_profile.Add(this.voice_profile2);
		if (!string.IsNullOrEmpty (this.voice_profile3))
			this.voice_profile.Add(this.voice_profile3);
	}
	/// <summary>
	/// A separate instance from ProfileMaster&lt;ProfileData_Diver&gt;.dummy, which is what
	/// GetOrDefault returns on a miss.
	/// </summary>
	public static ProfileData_Diver dummy = new ProfileData_Diver ();
}

/// <summary>
/// Each concrete master only fixes the row type; lookup and rebuilding come from
/// ProfileMaster&lt;T&gt;.
/// </summary>
public class ProfileMaster_LeaderSkill : ProfileMaster<ProfileData_LeaderSkill>
{
	public ProfileMaster_LeaderSkill(){
		
	}
}
[Serializable]
public class ProfileData_LeaderSkill : ProfileData
{
	public string name = string.Empty;
	public string name_cutin = string.Empty;
	public string info_cutin = string.Empty;
	public string info_text = string.Empty;

	//派生用のデータを他に足せるように派生クラス出来る様にしておく
	public ProfileData_LeaderSkill(){}
	
}
public class ProfileMaster_OverDiveSkill : ProfileMaster<ProfileData_OverDiveSkill>
{
	public ProfileMaster_OverDiveSkill()
	{
		
	}
}
[Serializable]
public class ProfileData_OverDiveSkill : ProfileData
{
	public string skill_icon = string.Empty;
	public string skill_name = string.Empty;
	public string skill_description = string.Empty;

	//派生用のデータを他に足せるように派生クラス出来る様にしておく
	public ProfileData_OverDiveSkill(){}
	
}
public class ProfileMaster_Skill : ProfileMaster<ProfileData_Skill>
{
	public ProfileMaster_Skill()
	{
		
	}
}
[Serializable]
public class ProfileData_Skill : ProfileData
{
	public string diver_name = string.Empty;
	public string name = string.Empty;
	public string name_cutin = string.Empty;
	public string info_text = string.Empty;
	public string info_guide_text = string.Empty;

	//派生用のデータを他に足せるように派生クラス出来る様にしておく
	public ProfileData_Skill(){}
	
}
