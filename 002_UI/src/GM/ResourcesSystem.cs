/*
 * Keeps a static running total of plant cost, reset to zero on each Cleanup signal, and expresses
 * single costs as a percentage of it.
 */
using Data;
using HarvestResources;
using UniRx;
using UnityEngine;

namespace GM
{
	public class ResourcesSystem : MonoBehaviour
	{
		private static long _totalPlantCost;
		public static long TotalPlantCost => _totalPlantCost;

		void Awake()
		{
			Hub.Cleanup.Subscribe(x => ResetToInitialState()).AddTo(this);
		}

		private void ResetToInitialState()
		{
			_totalPlantCost = 0;
		}

		public static void TrackCost(long plantCost)
		{
			_totalPlantCost += plantCost;
		}

		/// <summary>
		/// With a total of 400, a cost of 50 gives 12.5.
		/// </summary>
		public static double CostToGatheredPercentage(long plantCost)
		{
			return ((double)plantCost / _totalPlantCost) * 100;
		}
	}
}
