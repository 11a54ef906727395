/*
 * Diver entry with id, display sort order, name and description text.
 */
using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class DiverSortData {
		public int		id;				//!ダイバーID
		public int		sort_order;		//!表示順
		public string	name;			//!名称
		public string	description;	//!解説テキスト
		}
}
