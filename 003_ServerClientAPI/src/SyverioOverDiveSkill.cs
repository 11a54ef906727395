using UnityEngine;


/// <summary>
/// MPZオーバードライブスキルデータ
/// </summary>
public class SyverioOverDiveSkill : MonoBehaviour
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
