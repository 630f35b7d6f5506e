/*
 * A preview cell that shows one skin group's model at a chosen skin index. AttachTo parents the
 * cell and resets its transform. SetData stores the cell data and offset and attaches the skin
 * prefab. AttachModel takes a pooled skin object, sets its scale and rotation and puts it into a
 * fixed display state. SetAsLocked swaps the model's renderers to a locked material, so it must
 * come after AttachModel.
 */
using System.Diagnostics;
using Pooling;
using UnityEngine;

namespace UI.Previews.Skins
{
    public class HarvesterCellView3D : CellView3D
    {
        [SerializeField]
        private float _yRotation = 150f;

        [SerializeField]
        private Vector3 _scale = new Vector3(10f, 10f, 10f);

        private CellData _data;
        private global::Skins.SkinObject _skinObject;

        public CellData Data => _data;

        /// <summary>
        /// Conditional on UNITY_EDITOR, so calls to it are removed from other builds.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public void SetName(string value)
        {
            name = value;
        }

        public void AttachTo(Transform parent)
        {
            _transform.SetParent(parent);
            _transform.localPosition = Vector3.zero;
            _transform.localRotation = Quaternion.identity;
            _transform.localScale = Vector3.one;
        }

        public void SetData(int skinIndex, CellData data, float offsetX)
        {
            OffsetX = offsetX;
            _data = data;

            // The cell's unlockable is expected to be a skin group, and its skin at skinIndex
            // supplies the prefab.
            var unlockable = _data.Unlockable as global::Skins.SkinGroup;
            var skinData = unlockable.GetSkinAt(skinIndex);
            var skinPrefab = skinData.Prefab;

            AttachModel(skinPrefab);
        }

        public override void Select()
        {
            // Sends this cell's data on the shared preview-switched event.
            global::Data.Hub.PreviewSkinSwitched.Fire(_data);
        }

        public override void Deselect()
        {
            
        }

        public override void AttachModel(GameObject modelPrefab)
        {
            _skinObject = modelPrefab.Pool<global::Skins.SkinObject>();
            // Storing it as PreviewModel lets the base Decommission return this skin object along
            // with the cell.
            PreviewModel = _skinObject;

            PreviewModel.AttachTo(_modelRoot);

            var tr = _skinObject.Transform;
            tr.localScale = _scale;
            tr.localRotation = Quaternion.AngleAxis(_yRotation, Vector3.up);

            // The reel, wheel and engine calls run after the transform is set, so every attached
            // model starts in the same display state.
            _skinObject.HideAllReels();
            _skinObject.SetReel(1, true);
            _skinObject.StopWheelRotators();
            _skinObject.StartEngine();
        }

        public void SetAsLocked(Material lockedMaterial)
        {
            _skinObject.SetRenderersToLocked(lockedMaterial);
        }
    }
}
