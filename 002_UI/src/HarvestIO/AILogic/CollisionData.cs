/*
 * Holds one collision scan: every nearby part found, up to 100 dangerous transforms, and counts;
 * the danger count can exceed the stored 100.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace HarvestIO.AILogic
{
	public class CollisionData
	{
		public List<TruckPart> AllCollisions = new List<TruckPart>();
		
		public const int MAX_COLLISION_COUNT = 100;
		public Transform[] DangerCollisions = new Transform[MAX_COLLISION_COUNT];
		public int AllCollisionCount;
		public int DangerCollisionCount;
	}
}
