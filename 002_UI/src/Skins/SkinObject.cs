/*
 * Drives one pooled harvester model: the reel shown for a level, the renderers' material state, an
 * optional pooled accessory, the wheel rotators and the engine animation. Three flags record
 * whether the default, transparent or locked material is applied, and each setter returns early
 * when its own state is already active, so repeated calls skip rewriting sharedMaterials.
 * Commission attaches an accessory and restores default materials before activating. Decommission
 * returns the accessory with default materials before the model goes back to its own pool.
 * Material swaps and property blocks also reach the accessory while one is attached.
 */
using System.Collections.Generic;
using Animations;
using Core;
using Data.Contracts;
using EditorExtensions.Attributes;
using Pooling;
using Tweening;
using Utility;
using UnityEngine;

namespace Skins
{
    public class SkinObject : MonoBehaviour, IPreviewModel, IGenericPoolElement
    {
        [SerializeField] private List<HarvesterReel> _reels = new List<HarvesterReel>();
        [SerializeField] private GameObject _skinAccessoryPrefab;

        [Auto] [SerializeField] private List<Renderer> _renderers = new List<Renderer>();
        [SerializeField] [RootChild] private List<Rotator> _wheelRotator = new List<Rotator>();
        [SerializeField] private Material _defaultMat;
        [SerializeField] private Material _transparentMat;

        [SerializeField] private Transform _trailAnchor;
        [SerializeField] [Auto] private Transform _accessoryAttachment;
        
        [FoldOutStart("Components")]
        [SerializeField] [RootOnly] private GameObject _gameObject;
        [SerializeField] [RootOnly] private Transform _transform;
        [FoldOutEnd]
        [SerializeField] [RootOnly] private EngineAnimation _engineAnimation;
        
        [Header("Checks")] 
        [SerializeField] [Auto] private bool _canAttachAccessory;

        private HarvesterReel _currentReel;
        
        private bool _transparentMatSet;
        private bool _lockedMatSet;

        /// <summary>
        /// Starts true, so RestoreRenderers does nothing until another material state has been set.
        /// </summary>
        private bool _defaultMatSet = true;

        private SkinAccessory _skinAccessory;

        private bool _hasSkinAccessory;
        
        public Transform Transform => _transform;

        public Transform TrailAnchor => _trailAnchor;
        
        /// <summary>
        /// The setter keeps _hasSkinAccessory in step, so SetAlpha and SetRenderersTo can test a
        /// plain bool.
        /// </summary>
        private SkinAccessory SkinAccessory
        {
            get => _skinAccessory;
            set
            {
                _skinAccessory = value;
                _hasSkinAccessory = _skinAccessory != null;
            }
        }

        public void SetActive(bool state) => _gameObject.SetActive(state);


        private void AddAccessory()
        {
            if (!_canAttachAccessory)
            {
                return;
            }

            // Takes an instance from the prefab's pool on each commission; DecommissionAccessory
            // gives it back.
            SkinAccessory = _skinAccessoryPrefab.Pool<SkinAccessory>();
            SkinAccessory.AttachTo(_accessoryAttachment);
        }

        private void DecommissionAccessory()
        {
            if (SkinAccessory == null)
            {
                return;
            }

            // Reset to default before going back to the pool, so the next owner does not receive
            // it transparent or locked.
            SkinAccessory.SetRenderersTo(_defaultMat);
            SkinAccessory.Decommission();
            SkinAccessory = null;
        }

        public void AttachTo(Transform parent)
        {
            // worldPositionStays is false, and the local pose is still reset so a reused model
            // sits exactly at the parent's origin.
            _transform.SetParent(parent, false);

            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
            _transform.localScale = Vector3.one;
        }

        public void SetReel(int forLevel, bool force)
        {
            // Level 1 maps to the first reel and higher levels to later ones, clamped to the list.
            // Example: with three reels, level 5 gives index 2 and level 0 gives index 0.
            int reelIndex = Mathf.Clamp(forLevel - 1, 0, _reels.Count - 1);
            // Hides and clears the previous reel before the new one starts.
            StopCurrentReel(true);

            _currentReel = _reels[reelIndex];
            _currentReel.StartReel();

            if (force)
            {
                _currentReel.ForceScale();
                return;
            }
            
            // Without force, level 1 shows its reel with no scale animation.
            if (forLevel > 1)
            {
                _currentReel.PlayScaleAnim();
            }
        }

        public void HideAllReels()
        {
            foreach (HarvesterReel harvesterReel in _reels)
            {
                harvesterReel.Hide();
            }
        }
        
        public void StopCurrentReel(bool bHide = false)
        {
            if (_currentReel == null)
            {
                return;
            }

            _currentReel.StopReel(bHide);
            // Only a hiding stop forgets the reel; a plain stop keeps it current so it can be
            // stopped or hidden later.
            if (bHide)
            {
                _currentReel = null;
            }
        }

        public void SetAlpha(MaterialPropertyBlock matBlock, float alpha)
        {
            // The property block goes to the model and the accessory first; the material choice
            // below depends only on alpha.
            RenderUtils.MaterialBlockLookup.SetMatPropBlock(_renderers, matBlock);

            if (_hasSkinAccessory)
            {
                _skinAccessory.SetMatPropBlock(matBlock);
            }
            
            // Full opacity returns to the default material, and anything below it, such as 0.5,
            // switches to the transparent one.
            if (alpha >= 1.0f)
            {
                RestoreRenderers();
            }
            else
            {
                SetRenderersToTransparent();
            }
        }

        public void RestoreRenderers()
        {
            if (_defaultMatSet)
            {
                return;
            }
            
            SetRenderersTo(_defaultMat);
            
            _defaultMatSet = true;
            _transparentMatSet = false;
            _lockedMatSet = false;
        }

        protected void SetRenderersToTransparent()
        {
            if (_transparentMatSet)
            {
                return;
            }
            
            SetRenderersTo(_transparentMat);
            
            _defaultMatSet = false;
            _transparentMatSet = true;
            _lockedMatSet = false;
        }

        public void SetRenderersToLocked(Material mat)
        {
            if (_lockedMatSet)
            {
                return;
            }
            
            SetRenderersTo(mat);
            
            _defaultMatSet = false;
            _transparentMatSet = false;
            _lockedMatSet = true;
        }

        protected void SetRenderersTo(Material mat)
        {
            foreach (Renderer rend in _renderers)
            {
                // Every slot of the copied array is replaced and written back, so renderers with
                // several materials change on every sub-mesh.
                var sharedMats = rend.sharedMaterials;
                for (int i = 0; i < sharedMats.Length; i++)
                {
                    sharedMats[i] = mat;
                }
                rend.sharedMaterials = sharedMats;
            }

            // The accessory takes the same material, so it matches the model in every state.
            if (_hasSkinAccessory)
            {
                SkinAccessory.SetRenderersTo(mat);
            }
        }
        
        public void StopWheelRotators()
        {
            foreach (Rotator rotator in _wheelRotator)
            {
                rotator.Stop();
            }
        }

        public void StopEngine() => _engineAnimation.StopAnim();
        
        public void StartEngine() => _engineAnimation.StartAnim();
        
        //IGenericPoolElement

        public int PoolRef { get; set; }

        public bool IsAvailable => false;

        public bool IsCommissioned
        {
            get; 
            set;
        }

        public bool UsesAutoPool
        {
            get;
            set;
        }

        public void Commission()
        {
            // Runs before RestoreRenderers, which returns early while the default state holds, so
            // the new accessory keeps the default material that DecommissionAccessory gave it.
            AddAccessory();
            RestoreRenderers();
            
            _gameObject.SetActive(true);
        }

        public void Decommission()
        {
            DecommissionAccessory();
            
            _gameObject.SetActive(false);
            this.ReturnToPool();
        }

        GameObject IGenericPoolElement.gameObject => gameObject;

        Transform IGenericPoolElement.transform => transform;

        public void OnDestroy()
        {
            this.RemoveFromPool();
        }
    }
}
