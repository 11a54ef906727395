using System;

/// <summary>
/// イベントPrefabのアニメーションから鳴らすSE (EventPlaySound.sources の1件).
/// </summary>
[Serializable]
public class EventSoundSource
{
	/// <summary>
	/// SoundManager.PlaySE に渡すタグと番号.
	/// </summary>
	public string tag;
	public int index;
}
