using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// webview 에서 message 수신 시 파싱을 편리하게 하기 위한 구조체.
/// </summary>
public struct UniWebViewMessage
{
	public UniWebViewMessage(string rawMessage)
	{
		// Assigning a fresh value first gives every auto-property a default, which a struct
		// constructor needs before it sets properties through this.
		this = new UniWebViewMessage();
		this.rawMessage = rawMessage;
		
		string[] dataAfterScheme = rawMessage.Split(new string[]{"://"}, System.StringSplitOptions.None);
		if(2 <= dataAfterScheme.Length)
		{
			scheme = dataAfterScheme[0];
			
			string path_args = string.Empty;
			for(int i=1; i<dataAfterScheme.Length; i++)
				path_args += dataAfterScheme[i];
			
			string[] path_and_args = path_args.Split(new char[]{'?'});
			path = path_and_args[0].TrimEnd(new char[]{'/'});
			args = new Dictionary<string, string>();
			if(1 < path_and_args.Length) // have args
			{
				foreach(var item in path_and_args[1].Split(new char[]{'&'}))
				{
					string[] key_and_value = item.Split(new char[]{'='});
					// Items without '=' are dropped; for a=b=c only b is kept, and a repeated key
					// keeps its last value.
					if(1 < key_and_value.Length) // have value
						args[key_and_value[0]] = WWW.UnEscapeURL(key_and_value[1]);
				}
			}
		}
		else
		{
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: "+rawMessage);
		}
	}
	
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }
}
