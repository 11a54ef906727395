/*
 * Holds episode id, grade mode and stage clear value together.
 */
using System;

namespace ServerClientAPI.ResponseData
{
	[System.Serializable]
	public class ClearStage
	{
		public int episode_id;
		public int grade_mode;
		public int stage_clear;
	}
}
