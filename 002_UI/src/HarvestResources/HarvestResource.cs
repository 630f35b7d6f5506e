/*
 * Wraps a harvestable object whose value and type come either from its PlantData or, when flagged
 * as a sheaf, from the attached pooled Sheaf's drop value. Decommissioning hides it and returns
 * that sheaf to its pool.
 */
using Data;
using EditorExtensions.Attributes;
using UnityEngine;

namespace HarvestResources
{
	public class HarvestResource: MonoBehaviour
	{
		[SerializeField] private PlantData _plantData;
		
		[FoldOutStart("Components")]
		[SerializeField]
		[RootOnly]
		private Transform _transform;
		[SerializeField]
		[RootOnly]
		private GameObject _gameObject;
		[SerializeField]
		[RootOnly]
		private Sheaf _sheaf;
		[FoldOutEnd]
		[SerializeField]
		[RootOnly]
		private bool _isSheaf;


		public PlantData PlantData => _plantData;

		/// <summary>
		/// A sheaf's value is the DropValue given to Sheaf.Initialize, not its plant's cost.
		/// </summary>
		public long PlantCost => IsSheaf ? _sheaf.DropValue : _plantData.PlantCost;
		
		public bool IsSheaf => _isSheaf;
		public Vector3 Position => _transform.position;
		public Transform Transform => _transform;
		/// <summary>
		/// Sheaves can never be inclined, whatever their PlantData says.
		/// </summary>
		public bool CanBeInclined => !_isSheaf && _plantData.CanBeInclined;
		
		public void SetRotation(Quaternion rotation)
		{
			_transform.rotation = rotation;
		}

		public void SetLocalRotation(Quaternion rotation)
		{
			_transform.localRotation = rotation;
		}

		public void Decommission()
		{
			_gameObject.SetActive(false);

			if (_isSheaf)
				_sheaf.Decommission();
		}
	}
}
