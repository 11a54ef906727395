/*
 * Pairs a diver id with its overlap reinforce count.
 */
using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class Attribute_Diver
	{
		public int diver_id;
		public int diver_overlap_reinforce_count;
	}
}
