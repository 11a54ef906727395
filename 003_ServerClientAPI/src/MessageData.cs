using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class MessageData : SingletonMonoBehaviour<MessageData> {
	public class Category {
		public Dictionary<string, string> MessageSets = new Dictionary<string, string>();
	}

	Dictionary<string, Category> _CategoryMessageSets = new Dictionary<string, Category>();
	private Dictionary<string, Category> CategoryMessageSets
	{
		get {
			return SingletonMonoBehaviour<MessageData>.Instance._CategoryMessageSets;
		}
	}

	void Update()
	{
#if UNITY_EDITOR
		if( Input.GetKeyDown( KeyCode.R ) )
		{
			foreach( var cate in CategoryMessageSets )
			{
				Debug.Log( cate.Key );
				foreach( var mes in cate.Value.MessageSets )
				{
					Debug.Log( mes.Key );
					Debug.LogWarning( mes.Value );
				}
			}
		}
#endif
	}

	public string Get( string category, string id ) {
		if( CategoryMessageSets.ContainsKey( category ) ) {
			Category cate = CategoryMessageSets[category];
			if( cate.MessageSets.ContainsKey(id)) {
				return cate.MessageSets[id];
			}
		}
		return null;
	}
	public string Get( string id ) {
		Category cate = CategoryMessageSets[ "default" ];
		if( cate.MessageSets.ContainsKey( id ) ) {
			return cate.MessageSets[id];
		}
		return null;
	}
	
	public string GetFormat(string category, string id, params object[] args) {
		string format = Get(category, id);
		if(format == null) { return string.Empty; }
		return string.Format(format, args);
	}

	public string GetEx( string id ) {
		if( 1 > CategoryMessageSets.Count ) {
			return null;
		}
		Category cate = CategoryMessageSets[ "default" ];
		if( cate.MessageSets.ContainsKey( id ) ) {
			string message = cate.MessageSets[id];
			if( message.Contains("USER_NAME") ) {
				message = message.Replace("USER_NAME", SaveData.Data.UserName);
			}
			return message;
		}
		return null;
	}

	public void Add( string category, string id, string text ) {
		Category cate = CategoryMessageSets.ContainsKey(category) ? CategoryMessageSets[category] : null;
		if( cate == null ) { return; }
		if( !cate.MessageSets.ContainsKey(id )) {
			//一時登録メッセージは被りOK
			cate.MessageSets.Add( id, text );
		}
	}
	private const string InGameMessageNullTag = "[[null]]";
	/** 指定したカテゴリ名でゲーム中の文言管理用XMLのテキストを追加 */
	public void AddInGameCategory(string categoryName, XmlDocument xmlDoc) {
		XmlNodeList rootNotes = xmlDoc.GetElementsByTagName("MessageDataTable");
		foreach(XmlNode rootNote in rootNotes) {
			//カテゴリデータ
			Category cate = null;
			if( !CategoryMessageSets.ContainsKey(categoryName) ) {
				CategoryMessageSets.Add( categoryName, cate=new Category() );
			}else{
				cate = CategoryMessageSets[categoryName];
			}
			XmlNodeList messageNotes = rootNote.ChildNodes;
			foreach(XmlNode messageNote in messageNotes) {
				if( messageNote.Name == "message" ) {
					//message以下のノードリストを作成
					string id = messageNote.Attributes["id"].InnerText;
					XmlNodeList textNotes = messageNote.ChildNodes;
					foreach(XmlNode textNote in textNotes) {
						if( textNote.Name == "text" ) {
							if(textNote.InnerText.Contains(InGameMessageNullTag)) {//[[null]]で登録
								cate.MessageSets[id] = string.Empty;
							}else{
								cate.MessageSets[id] = textNote.InnerText;
							}
							break;
						}
					}
				}
			}
		}
	}

	public void RemoveCategory(string categoryName) {
		if(categoryName == null) { return; }
		if( CategoryMessageSets.ContainsKey(categoryName) ) {
			CategoryMessageSets.Remove(categoryName);
		}
	}

	public void Load( string category, string xml_name, bool add = false, string dir = "xml" ) {
		Category cate = GetCategoryData( category );

		if( !add ) { cate.MessageSets.Clear(); }
		
		SetXMLData(cate, GameResourceManager.Instance.LoadXML(xml_name, dir));
	}

	public Category GetCategoryData( string category ) {
		Category cate = null;
		if( !CategoryMessageSets.ContainsKey( category ) ) {
			CategoryMessageSets.Add( category, cate = new Category() );
		}else{
			cate = CategoryMessageSets[category];
		}
		return cate;
	}

	private void SetXMLData(Category dic, string text) {
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml( text );
		XmlNodeList notes = xmlDoc.GetElementsByTagName( "message" );
		foreach( XmlNode note in notes ) {
			if( note.Attributes["id"] != null ) {
				string id = note.Attributes["id"].InnerText;
				XmlNodeList textNotes = note.ChildNodes;
				foreach( XmlNode textNote in textNotes ) {
					if( textNote.Name == "text" ) {
						dic.MessageSets[id] = textNote.InnerText;
						break;
					}
				}
			}
		}
	}
}
