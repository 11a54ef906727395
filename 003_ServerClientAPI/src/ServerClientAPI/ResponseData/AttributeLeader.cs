/*
 * Five diver slots, diver0 through diver4, each with an id and overlap reinforce count.
 */
using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class AttributeLeader
	{
		 public Attribute_Diver diver0;
		 public Attribute_Diver diver1;
		 public Attribute_Diver diver2;
		 public Attribute_Diver diver3;
		 public Attribute_Diver diver4;
	}
}
