using UnityEngine;

/// <summary>
/// Mpzダイバーの静的データ.バイナリ化
/// </summary>
public class SyverioMasterDiverData : MonoBehaviour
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
