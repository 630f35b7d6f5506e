/*
 * Drives one trailer part that follows a harvester, holding the crop prop that matches a plant
 * type. Awake builds a plant-to-slot lookup. SetHarvestType uses it to take a pooled prop and
 * attach it to that crop's transform. DropHarvest and Explode spawn a sheaf from the current crop.
 * DOTween scale tweens animate m_TruckModel. Pool commissioning resets scale, and decommissioning
 * removes the prop, kills tweens and parks the trailer far off-screen.
 */
using System.Collections.Generic;
using Core;
using Data;
using DG.Tweening;
using Harvesters;
using Pooling;
using Pooling.Object;
using Utility;
using UnityEngine.Serialization;
using EditorExtensions.Attributes;
using Tags;

using UnityEngine;

namespace Trucks
{
    public class TruckTrail : TruckPart
    {
        [SerializeField]
        private List<HarvestData> m_CropsData = new List<HarvestData>();

        [SerializeField]
        private AnimParams m_AnimData = new AnimParams();

        [SerializeField]
        private Collider m_TruckCollider;

        [SerializeField]
        private List<Renderer> m_Colorables = new List<Renderer>();

#pragma warning disable 0414,0109
        [HeaderAttribute("Trail")]
        [SerializeField]
        private float _truckLength = 3f;

        [FoldOutStart("Animation", 5)]
        [SerializeField]
        private Ease _scaleCurve = Ease.InOutBounce;

        [FoldOutEnd]
        [SerializeField]
        private float _scaleDuration = .5f;
#pragma warning restore 0414

        [SerializeField]
        private HarvestData m_HarvestData;
        
        [SerializeField]
        private Transform m_TruckModel;

        [SerializeField]
        private Transform _sheafSpawnPoint;

        /// <summary>
        /// Position used to park a decommissioned trailer out of view.
        /// </summary>
        private static readonly Vector3 _farAway = new Vector3(0, 10000, 10000);

        /// <summary>
        /// Filled in Awake from m_CropsData; SetHarvestType reads it to find the slot for a plant.
        /// </summary>
        private readonly Dictionary<PlantData, HarvestData> _modelLookup = new Dictionary<PlantData, HarvestData>();

        private HarvesterMachine _harvester;

        private Prop _harvestProp;

        public Quaternion Rotation => _transform.rotation;
        
        public Vector3 Forward => _transform.forward;

        /// <summary>
        /// Null until a harvest type has been set.
        /// </summary>
        public PlantData CropType => m_HarvestData?.HarvestType;

        public float TruckLength => _truckLength;

        public HarvesterMachine Harvester => _harvester;

        /// <summary>
        /// The sheaf spawn transform doubles as the trailer's centre point.
        /// </summary>
        public Transform CenterPoint => _sheafSpawnPoint;
        
        protected override void Awake()
        {
            base.Awake();

            // Indexer assignment means a repeated HarvestType keeps the last entry in m_CropsData.
            foreach (var type in m_CropsData)
            {
                _modelLookup[type.HarvestType] = type;
            }
        }

        private void OnDisable()
        {
            m_TruckCollider.isTrigger = true;
        }
        
        public void SetPos(Vector3 point)
        {
            _transform.position = point;
        }

        public void SetForward(Vector3 forward)
        {
            if (forward == Vector3.zero)
                return;

            // Assigning a zero vector to forward gives no defined rotation, so the earlier return
            // keeps the last heading.
            _transform.forward = forward;
        }

        public void SetHarvester(HarvesterMachine harvester)
        {
            _harvester = harvester;
        }
        
        /// <summary>
        /// A null argument returns before anything changes. Otherwise the current prop is removed
        /// before the lookup, so a plant missing from _modelLookup leaves no prop while
        /// m_HarvestData keeps its previous value.
        /// </summary>
        public void SetHarvestType(PlantData plantData = null)
        {
            if (plantData == null)
                return;

            RemoveModel();

            if (!_modelLookup.TryGetValue(plantData, out var harvestType))
                return;

            m_HarvestData = harvestType;

            // Takes a pooled Prop for the plant's cart prop and attaches it to the slot's
            // transform.
            _harvestProp = plantData.CartProp.Pool<Prop>();
            _harvestProp.AttachTo(harvestType.HarvestTransform);
        }

        /// <summary>
        /// Returns the prop through Decommission and clears the reference, so a second call does
        /// nothing.
        /// </summary>
        private void RemoveModel()
        {
            if (_harvestProp != null)
            {
                _harvestProp.Decommission();
                _harvestProp = null;
            }
        }

        public void SetColor(MaterialPropertyBlock block)
        {
            Utility.RenderUtils.MaterialBlockLookup.SetMatPropBlock(m_Colorables, block);
        }

        /// <summary>
        /// Drops the carried crop with the same dropValue as the explosion, then clears
        /// ParentConnection.
        /// </summary>
        public override void Explode(float minForce, float maxForce, long dropValue = 0)
        {
            base.Explode(minForce, maxForce, dropValue);
            DropHarvest(dropValue);
            ParentConnection = null;
        }
        
        /// <summary>
        /// Spawns a sheaf of the current crop at CenterPoint's position and rotation carrying
        /// dropValue; with no harvest data nothing is spawned.
        /// </summary>
        public void DropHarvest(long dropValue)
        {
            if (m_HarvestData == null)
                return;

            var point = CenterPoint.position;
            var rotation = CenterPoint.rotation;

            var sheaf = SheafManager.Instance.SpawnSheaf(m_HarvestData.HarvestType);
            sheaf.Initialize(point, rotation, dropValue);
            
            SetHarvestType();
        }

        /// <summary>
        /// Kills running tweens first so an earlier scale or punch can't fight this one, then grows
        /// the model from zero to one over _scaleDuration with _scaleCurve.
        /// </summary>
        public void DoScaleAnim()
        {
            KillAnimations();
            
            m_TruckModel.localScale = Vector3.zero;
            m_TruckModel.DOScale(Vector3.one, _scaleDuration)
                        .SetEase(_scaleCurve);
        }
        
        public void DoPunchAnimation(float delay = 0)
        {
            KillAnimations();
            
            // DOPunchScale works around the current scale, so resetting to one keeps an
            // interrupted tween from skewing the punch.
            m_TruckModel.localScale = Vector3.one;
            // Punch size is Vector3.one times ToScale, with the vibrato and elasticity taken from
            // m_AnimData.
            m_TruckModel.DOPunchScale(Vector3.one * m_AnimData.ToScale, 
                                      m_AnimData.Duration, 
                                      m_AnimData.Vibratto, 
                                      m_AnimData.Elasticity)
                        .SetDelay(delay);
        }

        public void KillAnimations()
        {
            m_TruckModel.DOKill();
        }
        
        /// <summary>
        /// Applies the property block to the trailer's renderers and the prop. An alpha of 1 or
        /// more restores their original renderers; lower values switch both to the inherited
        /// transparent materials.
        /// </summary>
        public void SetAlpha(MaterialPropertyBlock block, float alpha)
        {
            Utility.RenderUtils.MaterialBlockLookup.SetMatPropBlock(m_Colorables, block);
            _harvestProp.SetMatPropBlock(block);
            
            if (alpha >= 1)
            {
                RestoreRenderers();
                _harvestProp.RestoreRenderers();
                return;
            }

            SetRenderersToTransparent();
            _harvestProp.SetRenderersToTransparent(_transparentColorMat, _transparentMat);
        }

        public override void Commission()
        {
            base.Commission();
            // Decommission kills tweens wherever they stand, so scale is reset here so a part
            // returned mid-tween does not come back at a partial size.
            m_TruckModel.localScale = Vector3.one;
        }

        public override void Decommission()
        {
            RemoveModel();
            KillAnimations();
            // Parked before base.Decommission runs.
            SetPos(_farAway);
            base.Decommission();
        }

        [System.Serializable]
        private class HarvestData
        {
            public PlantData HarvestType;
            public Transform HarvestTransform;
        }

        [System.Serializable]
        private class AnimParams
        {
            public float Duration = 0.5f;
            public float Elasticity = 0.4f;
            public int Vibratto = 1;
            public float ToScale = 1.05f;
        }
    }
}
