// GlobalParamObject.SpecialStageType のうち StageType にない特殊ステージ
public enum SpecialStageType
{
	TOWER = 5,	// タワー
}
