using System;

namespace ServerClientAPI.ResponseData
{
	/**
		アイテム情報
	*/
	[System.Serializable]
	public class RewardItem
	{
		public int		id;
		public string	item_name;				//アイテム名称
		
		/// <summary>
		/// Meaning of item_type and item_effect values is given by the trailing comments only.
		/// </summary>
		public int		item_type;				//アイテムタイプ（0 = 記事を消す、1 = プラスオーダ）
		
		public int		item_effect;			//アイテムエフェクト（0 = 特殊記事とその周りも消えない、1 = 特殊記事とその周りも消える

		public int		item_icon;				//アイテムアイコン

		public string	item_description;
	}
}
