/*
 * Static registry of TruckParts for proximity queries. Parts add and remove themselves, a Cleanup
 * subscription made before the first scene load empties it, and FindClosestNear scans every entry.
 */
using System.Collections.Generic;
using Core;
using Data;
using UniRx;
using UnityEngine;

namespace Harvesters
{
	public static class HarvesterObjSystem
	{
		private static readonly HashSet<TruckPart> Parts = new HashSet<TruckPart>();
		
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void Init()
		{
			Hub.Cleanup.Subscribe(x => Cleanup());
		}

		private static void Cleanup()
		{
			Parts.Clear();
		}

		public static void AddObject(TruckPart obj)
		{
			Parts.Add(obj);
		}

		public static void RemoveObject(TruckPart obj)
		{
			Parts.Remove(obj);
		}

		/// <summary>
		/// Compares squared distances, so no square root is taken; a part exactly at the distance
		/// counts. Matches are appended, so the caller clears the buffer first.
		/// </summary>
		public static void FindClosestNear(Vector3 testPos, float distance, List<TruckPart> buffer)
		{
			var sqrDist = distance * distance;
			
			foreach (var part in Parts)
			{
				var pos = part.Position;
				if ((testPos - pos).sqrMagnitude <= sqrDist)
					buffer.Add(part);
			}
		}
	}
}
