/*
 * Scrolling preview of every skin group in a list, with one harvester cell per group. Hub events
 * show and hide it and step it one cell left or right. Each step starts a TransitionTo and fires
 * the preview-switched event, and the handler here records the centered index. On show it rebuilds
 * the cells and force-snaps to the group stored in game data. SpawnNodes lays the cells out left
 * to right and sets the scroll limits so each cell can reach the center.
 */
using System.Collections.Generic;
using EditorExtensions.Attributes;
using Data;
using Pooling;
using Skins;
using UniRx;
using UnityEngine;

namespace UI.Previews.Skins
{
    public class HarvesterPreview : ScrollablePreview
    {
        [Header("Skins List")]
        [SerializeField]
        [RequireInput]
        private SkinGroupList _skinsList;

        [SerializeField]
        [RequireInput]
        private Material _lockedMaterial;
        
        private int _centeredIndex;

        private int _currentSkinGroupIndex;
        
        private readonly List<SkinGroup> _buffer = new List<SkinGroup>();
        
        private CellData _previousSelectedCell;

        protected override void Init()
        {
            // Every preview-switched event, whether from a step, a snap or a cell's Select,
            // updates the index the arrows step from.
            Hub
                .PreviewSkinSwitched
                .Subscribe(x => { _centeredIndex = x.Index; })
                .AddTo(this);
            
            Hub
                .ShowSkinPreview
                .Subscribe(x => Show())
                .AddTo(this);
            
            Hub
                .HideSkinPreview
                .Subscribe(x =>
                {
                    Hide();
                    // Dropping an unfinished transition keeps it from resuming when the preview is
                    // shown again.
                    MoveToSpecificNode = false;
                })
                .AddTo(this);
            
            Hub
                .ScrollSkinPreviewPrev
                .Subscribe(x => GoToPrevious())
                .AddTo(this);

            Hub
                .ScrollSkinPreviewNext
                .Subscribe(x => GoToNext())
                .AddTo(this);
        }

        protected override void Show()
        {
            base.Show();
            
            // Runs after base Show so the new nodes exist before they are searched.
            SnapToCurrentHarvester();
        }

        public void GoToPrevious()
        {
            _centeredIndex--;
            
            // Clamped at the first cell, so pressing back there re-centers and re-selects that
            // cell.
            _centeredIndex = _centeredIndex < 0
                ? 0
                : _centeredIndex;

            TransitionTo(_centeredIndex);
            
            var cellView3D = Nodes[_centeredIndex] as HarvesterCellView3D;
            ForceSelectCell(cellView3D.Data);
        }
        
        public void GoToNext()
        {
            _centeredIndex++;
            
            // Clamped at the last cell; with 5 nodes the index stays at 4.
            _centeredIndex = _centeredIndex >= Nodes.Count
                ? Nodes.Count - 1
                : _centeredIndex;

            TransitionTo(_centeredIndex);
            
            var cellView3D = Nodes[_centeredIndex] as HarvesterCellView3D;
            ForceSelectCell(cellView3D.Data);
        }

        private void SnapToCurrentHarvester()
        {
            var currentSkinGroup = GameData.CurrentSkinGroup;

            // With no stored group or an unknown id, no snap happens and the row stays where Show
            // left it.
            if (string.IsNullOrEmpty(currentSkinGroup))
            {
                return;
            }
            
            var skinGroup = _skinsList.GetGroupById(currentSkinGroup);

            if (skinGroup == null)
            {
                return;
            }

            for (int i = 0; i < Nodes.Count; ++i)
            {
                var node = Nodes[i] as HarvesterCellView3D;
                var skinGroupNode = node.Data.Unlockable as SkinGroup;

                if (skinGroup == skinGroupNode)
                {
                    // The snap happens on the next update, but the selection event fires now.
                    ForceSnapTo(node.OffsetX);
                    _centeredIndex = i;
                    
                    ForceSelectCell(node.Data);

                    break;
                }
            }
        }

        private void ForceSelectCell(CellData cellData)
        {
            Hub.PreviewSkinSwitched.Fire(cellData);
        }
        
        protected override void SpawnNodes()
        {
            var nodePos = Vector3.zero;

            _buffer.Clear();
            _buffer.AddRange(_skinsList.AllGroups);

            // The right limit is 0 because the first cell sits at local x 0 with an offset of 0.
            XRestrictionPos = 0f;
            
            // Every cell uses the same current skin index from the skin system.
            var index = SkinSystem.CurrentSkinIndex;
            var totalCount = _buffer.Count;
            
            for (var i = 0; i < totalCount; ++i)
            {
                var skinGroup = _buffer[i];
                
                var node = NodePrefab.Pool<HarvesterCellView3D>();
                node.AttachTo(NodesRoot);
                node.SetPosition(nodePos);
                // The offset is the negative of the cell's position: with a spacing of 2 and three
                // groups, cells sit at 0, 2 and 4 with offsets 0, -2 and -4.
                node.SetData(index, new CellData {Index = i, MaxCount = totalCount, Unlockable = skinGroup}, -nodePos.x);

                // Spacing is added only between cells, so after the loop nodePos.x is the last
                // cell's position.
                if (i + 1 < totalCount)
                {
                    nodePos.x += DistanceBetweenNodes;   
                }

                if (!skinGroup.IsUnlocked)
                {
                    node.SetAsLocked(_lockedMaterial);
                }

                Nodes.Add(node);
            }

            // In the three-group example the left limit becomes -4, which lets the last cell reach
            // the center.
            XRestrictionNeg = -nodePos.x;
        }
    }
}
