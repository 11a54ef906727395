using UnityEngine;

/// <summary>
/// Mpzオーバードライブスキルの静的データ.バイナリ化
/// </summary>
public class SyverioMasterOverdiveSkillData : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
