using System;

namespace HarvestIO.AILogic
{
	/// <summary>
	/// AI logic groups; a value of this type is a mask of the groups that are active.
	/// </summary>
	[Flags]
	public enum EActiveAILogic
	{
		AllDisabled = 0,
		CollisionAvoidance = 1 << 0,
		SheafCollect = 1 << 1,
		Idling = 1 << 2
	}
}
