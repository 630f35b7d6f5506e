/*
 * Scrolls a row of pooled 3D nodes under NodesRoot sideways and settles on one of them. Each
 * update runs one of three modes, in priority order. A pending force snap is applied at once.
 * Otherwise a TransitionTo run moves toward one node at rising speed. Otherwise free movement
 * slows Velocity, moves the root, clamps it, and after a quiet delay eases it toward the nearest
 * node. Show rebuilds the nodes through the subclass's SpawnNodes, and Hide discards them. The
 * component registers with the update system on enable and unregisters on disable.
 */
using System;
using System.Collections.Generic;
using EditorExtensions.Attributes;
using UnityEngine;
using UpdateSys;

namespace UI.Previews
{
    public abstract class ScrollablePreview : Preview, IUpdatable
    {
        [EditorExtensions.Attributes.FoldOutStart("Preview Settings -- Snapping", 5)]
        [SerializeField]
        protected bool Snap = true;

        [SerializeField]
        protected float SnappingDelay = 1f;

        [SerializeField]
        protected float SnapAtAbsVelocity = 10f;
        
        [EditorExtensions.Attributes.FoldOutEnd]
        [SerializeField]
        protected float SnappingSpeed = 12f;

        [EditorExtensions.Attributes.FoldOutStart("Preview Settings -- Movement / Location", 5)]
        [SerializeField]
        protected bool IgnoreTimeScale = true;

        [SerializeField]
        [Tooltip("Speed of the preview dragging")]
        protected float MoveSpeed = 2f;

        [Tooltip("How much of the dragging delta from UI will apply as the force")]
        [SerializeField]
        protected float DeltaMultiplier = 0.5f;

        [Tooltip("How fast the dragging will stop")]
        [SerializeField]
        protected float DragForce = 20f;

        [SerializeField]
        protected float InputDragForce = 2f;

        [SerializeField]
        [Tooltip("Specific transition speed is used on the when doing TransitionTo")]
        protected float SpecificTransitionSpeed = 30f;
        
        [EditorExtensions.Attributes.FoldOutEnd]
        [SerializeField]
        protected float ExtraScrollSpeedPerDuration = 100f;
        
        [EditorExtensions.Attributes.FoldOutStart("Debug", 5)]
        [SerializeField]
        [Auto]
        protected float XRestrictionPos = 6.5f;
        
        [EditorExtensions.Attributes.FoldOutEnd]
        [SerializeField]
        [Auto]
        protected float XRestrictionNeg = -6.5f;

        [SerializeField]
        protected GameObject NodePrefab;

        [SerializeField]
        protected Transform CenterPoint;
        
        [SerializeField]
        protected Transform NodesRoot;

        [SerializeField]
        protected float DistanceBetweenNodes;

        /// <summary>
        /// Scroll speed along x. MovePreview adds to it, DoMovement slows it toward zero, and
        /// hitting either clamp sets it to zero.
        /// </summary>
        protected float Velocity;

        /// <summary>
        /// Counts down after each MovePreview, and snapping waits until it reaches zero.
        /// </summary>
        protected float SnappingTimer;

        protected readonly List<CellView3D> Nodes = new List<CellView3D>();

        /// <summary>
        /// Chooses the slowdown rate in DoMovement: InputDragForce while true, DragForce while
        /// false.
        /// </summary>
        protected bool InputHeld = true;

        //force snap
        protected float ForceSnapToOffset;
        protected bool ForceSnapping;

        protected bool MoveToSpecificNode;
        protected float SpecificNodeOffset;

        /// <summary>
        /// Added to SpecificTransitionSpeed during a transition and reset to zero when the target
        /// is reached.
        /// </summary>
        private float _extraScrollSpeed;

        protected abstract void SpawnNodes();

        /// <summary>
        /// Hide runs before Init so the root starts inactive. Preview.Awake is not called, so Init
        /// runs only once, here.
        /// </summary>
        protected override void Awake()
        {
            Hide();
            Init();
        }

        /// <summary>
        /// Left empty so the preview does not show itself on start; Show must be called from
        /// outside or by a subclass.
        /// </summary>
        protected override void Start()
        {
        }

        protected virtual void OnEnable()
        {
            UpdateSystem.StartUpdate(this);
        }

        protected virtual void OnDisable()
        {
            UpdateSystem.StopUpdate(this);
        }

        public void OnSystemUpdate(float deltaTime)
        {
            // A force snap uses the whole frame and skips the time-scale step, movement and
            // snapping.
            if (ForceSnapping)
            {
                ForceSnapTo_Internal();
                return;
            }

            if (IgnoreTimeScale)
            {
                // Uses the unscaled frame delta, replacing the value passed in by the update system.
                deltaTime = Time.unscaledDeltaTime;
            }

            // A transition replaces free movement and snapping until it arrives.
            if (MoveToSpecificNode)
            {
                DoSpecificNodeMovement(deltaTime);
                return;
            }
            
            DoMovement(deltaTime);

            if (Snap)
            {
                // With SnappingDelay 1, snapping starts about one second after the last
                // MovePreview and then runs every frame while the timer is at or below zero.
                SnappingTimer -= deltaTime;

                if (SnappingTimer <= 0f)
                {
                    DoSnapping(deltaTime);
                }
            }
        }

        private void DoSnapping(float deltaTime)
        {
            if (Nodes.Count == 0) return;
            // Snapping waits while the scroll is still fast: with SnapAtAbsVelocity 10, a velocity
            // of -12 skips it and -8 lets it run.
            if (Math.Abs(Velocity) > SnapAtAbsVelocity) return;
            
            var originPos = CenterPoint.position;
            var closestMagnitude = float.MaxValue;
            var closestNode = Nodes[0];

            foreach (var node in Nodes)
            {
                // Squared world distance to the center point is enough to find the nearest node.
                var magnitude = (originPos - node.Position).sqrMagnitude;

                if (magnitude < closestMagnitude)
                {
                    closestNode = node;
                    closestMagnitude = magnitude;
                }
            }

            var xOffset = closestNode.OffsetX;
            
            var localPos = NodesRoot.localPosition;
            // Moves at most SnappingSpeed units per second; at 12 units and a 0.016 s frame, that
            // is 0.192 per frame.
            localPos.x = Mathf.MoveTowards(localPos.x, xOffset, deltaTime * SnappingSpeed);
            NodesRoot.localPosition = localPos;
        }

        public void TransitionTo(int index)
        {
            // Out-of-range indices are clamped, so -3 picks the first node and any index past the
            // end picks the last.
            if (index < 0)
            {
                index = 0;
            }

            if (index >= Nodes.Count)
            {
                index = Nodes.Count - 1;
            }

            var cellView3DToCenter = Nodes[index];

            SpecificNodeOffset = cellView3DToCenter.OffsetX;
            MoveToSpecificNode = true;
        }
        
        public void DoSpecificNodeMovement(float dt)
        {
            var nodePos = NodesRoot.localPosition;
            // Speed grows each frame: with 30 plus 100 per second, the step speed after 0.5 s is
            // 80 units per second.
            var newXPos = Mathf.MoveTowards(nodePos.x, SpecificNodeOffset, dt * (SpecificTransitionSpeed + _extraScrollSpeed));

            nodePos.x = newXPos;

            NodesRoot.localPosition = nodePos;
            _extraScrollSpeed += dt * ExtraScrollSpeedPerDuration;

            // The run ends once the root reaches the offset; MoveTowards lands on it exactly when
            // the remaining distance is within one step.
            if (Mathf.Approximately(newXPos, SpecificNodeOffset))
            {
                MoveToSpecificNode = false;
                _extraScrollSpeed = 0f;
            }
        }

        public void ForceSnapTo(float xOffset)
        {
            ForceSnapToOffset = xOffset;
            // Takes effect on the next update, which sets the position and clears Velocity.
            ForceSnapping = true;
        }

        private void ForceSnapTo_Internal()
        {
            var localPos = NodesRoot.localPosition;
            localPos.x = ForceSnapToOffset;

            NodesRoot.localPosition = localPos;
            Velocity = 0;
            ForceSnapping = false;
        }

        private void DoMovement(float deltaTime)
        {
            // Velocity only shrinks toward zero here; new speed comes from MovePreview.
            Velocity = !InputHeld
                ? Mathf.MoveTowards(Velocity, 0, deltaTime * DragForce)
                : Mathf.MoveTowards(Velocity, 0, deltaTime * InputDragForce);

            var nodePos = NodesRoot.position;

            // The step is applied in world space, while the limits below are checked in local
            // space.
            nodePos.x += Velocity * MoveSpeed * deltaTime;

            NodesRoot.position = nodePos;

            var localPos = NodesRoot.localPosition;

            // Clamping also sets Velocity to zero so the root stops pushing against the limit.
            if (localPos.x > XRestrictionPos)
            {
                localPos.x = XRestrictionPos;
                Velocity = 0f;
            }

            if (localPos.x < XRestrictionNeg)
            {
                localPos.x = XRestrictionNeg;
                Velocity = 0f;
            }

            NodesRoot.localPosition = localPos;
        }

        protected void MovePreview(float delta)
        {
            // With DeltaMultiplier 0.5, a drag delta of 20 adds 10 to Velocity.
            Velocity += delta * DeltaMultiplier;
            ResetSnappingTimer();
        }

        protected void ResetSnappingTimer()
        {
            SnappingTimer = SnappingDelay;
        }

        protected void DiscardNodes()
        {
            foreach (var node in Nodes)
            {
                // Each node returns itself to the pool, then the list is cleared so it holds no
                // pooled nodes.
                node.Decommission();
            }
            
            Nodes.Clear();
        }
        
        protected override void Show()
        {
            base.Show();
            
            // Discarding first keeps a repeated Show from adding a second set of nodes.
            DiscardNodes();
            SpawnNodes();
        }

        protected override void Hide()
        {
            base.Hide();
            
            DiscardNodes();
        }
    }
}
