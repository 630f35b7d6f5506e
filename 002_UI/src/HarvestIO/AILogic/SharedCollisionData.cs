/*
 * Behavior Designer shared variable holding CollisionData; a plain CollisionData converts
 * implicitly into a new wrapper.
 */
using BehaviorDesigner.Runtime;
using Core;

namespace HarvestIO.AILogic
{
	public class SharedCollisionData : SharedVariable<CollisionData>
	{
		public static implicit operator SharedCollisionData( CollisionData value )
		{
			return new SharedCollisionData() {mValue = value};
		}
	}
}
