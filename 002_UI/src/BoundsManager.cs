/*
 * Keeps positions inside or outside zones built from wall colliders, and reports which walls are
 * close to a position. Each serialized ZoneInfo turns its four side colliders into flat side
 * plates held in a BoundsInfo. RecalculateBounds builds these lazily on the first query, then
 * splits the zones into one outer zone and a list of inner zones. CheckPointInBounds passes a
 * position through every inner zone and then the outer one, and each zone corrects the position
 * left by the one before. GetNearestWalls fills a CloseWalls object with the nearest wall point
 * per direction across all zones, and Awake fits the physics broadphase to the listed colliders.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class BoundsManager : MonoBehaviour
{
    /// <summary>
    /// Zones set in the inspector; RecalculateBounds rebuilds each one and then sorts it into outer
    /// or inner by its own flag.
    /// </summary>
    [SerializeField] private List<ZoneInfo> m_BoundZones = new List<ZoneInfo>();
    /// <summary>
    /// Colliders whose combined box sizes the physics broadphase in Awake; the zones do not read
    /// this list.
    /// </summary>
    [Space, SerializeField] private List<Collider> _allColliders = new List<Collider>();

    /// <summary>
    /// Tells whether zone data has been built; each public query checks it and builds the data on
    /// demand.
    /// </summary>
    [SerializeField] private bool m_HasBounds;
    
    /// <summary>
    /// The first zone flagged as outer, or null; if several zones are flagged, only the first in
    /// list order is used.
    /// </summary>
    private ZoneInfo _outerWalls;
    /// <summary>
    /// Every zone not flagged as outer, in list order; it is null until RecalculateBounds runs,
    /// which each public query ensures first.
    /// </summary>
    private List<ZoneInfo> _innerWalls;

    /// <summary>
    /// Scratch output for the per-zone checks in CheckPointInBounds; its value between calls means
    /// nothing.
    /// </summary>
    private Vector3 _fixedPosition;
    
    
    
    private void Awake()
    {
        // Clearing the flag makes the first query rebuild the zones, even when the serialized
        // value is true.
        m_HasBounds = false;
        RecalculatePhysicsBounds();
    }

    /// <summary>
    /// Starts from the first collider's box and grows it to enclose every other one, then rebuilds
    /// the broadphase regions over that box with 16 subdivisions. With an empty list the broadphase
    /// is left unchanged.
    /// </summary>
    private void RecalculatePhysicsBounds()
    {
        if (_allColliders.Count <= 0)
            return;

        Bounds bounds = _allColliders[0].bounds;

        for (int i = 1; i < _allColliders.Count; i++)
        {
            bounds.Encapsulate(_allColliders[i].bounds);
        }
        
        Physics.RebuildBroadphaseRegions(bounds, 16);
    }

    /// <summary>
    /// Returns true when no zone moves the point; fixedPos then stays positiveInfinity. Otherwise
    /// it returns false, and fixedPos gets the position after every correction. Example: a
    /// container whose right plate sits at x 10, with radius 1 and pos x 12, yields x 9 and false.
    /// </summary>
    public bool CheckPointInBounds(Vector3 pos, float radius, out Vector3 fixedPos)
    {
        if (!m_HasBounds)
            RecalculateBounds();

        fixedPos = Vector3.positiveInfinity;
        
        bool outOfBounds = false;
        
        for (int i = 0; i < _innerWalls.Count; i++)
        {
            if (!_innerWalls[i].CheckPointInBounds(pos, radius, out _fixedPosition))
            {
                outOfBounds = true;
                // The next zone sees the corrected point, not the original, so a later zone can
                // push the point back across an earlier zone's limit.
                pos = _fixedPosition; 
            }
        }

        // The outer zone runs last, so its limits have the final say over the inner corrections.
        if (_outerWalls != null && !_outerWalls.CheckPointInBounds(pos, radius, out _fixedPosition))
        {
            outOfBounds = true;
            pos = _fixedPosition;
        }

        if (outOfBounds)
            fixedPos = pos;
        
        return !outOfBounds;
    }

    public Bounds GetOuterWalls()
    {
        if (!m_HasBounds)
            RecalculateBounds();

        // Empty Bounds when there is no outer zone or it has no borders.
        if (_outerWalls?.Bounds.Borders is null)
            return new Bounds();

        return _outerWalls.Bounds.Borders.Value;
    }
    
    /// <summary>
    /// The caller's object is reused, or created if null, and each direction is cleared first.
    /// Every zone then offers candidate points, and SelectWall keeps the nearer one per direction
    /// across zones. Directions with no wall within range stay null.
    /// </summary>
    public void GetNearestWalls(ref CloseWalls walls, Vector3 position, float radius)
    {
        if (!m_HasBounds)
            RecalculateBounds();

        if (walls is null)
            walls = new CloseWalls();
        
        walls.ForwardWall = null;
        walls.BackwardWall = null;
        walls.LeftWall = null;
        walls.RightWall = null;

        _outerWalls?.GetCloseWalls(ref walls, position, radius);

        for (int i = 0; i < _innerWalls.Count; i++)
        {
            _innerWalls[i].GetCloseWalls(ref walls, position, radius);
        }
    }
    
    public void RecalculateBounds()
    {
        // Set first so callers do not recalculate again; if no zone is marked outer, _outerWalls
        // is null and only the inner zones restrict.
        m_HasBounds = true;
        
        // Every zone is rebuilt before the split, so each one's Bounds exists when it is checked.
        m_BoundZones.ForEach(x => x.CalculateBounds());

        _outerWalls = m_BoundZones.FirstOrDefault(x => x.IsOuterWalls);
        _innerWalls = m_BoundZones.Where(x => !x.IsOuterWalls).ToList();
    }
    
    
    /// <summary>
    /// Container zones keep a point inside their four walls; Walls zones keep it outside the block
    /// those walls outline. Unknown zones get no side plates, never move a point and report no
    /// walls.
    /// </summary>
    private enum EZoneType
    {
        Unknown = -1,
        Container = 1,
        Walls,
    }

    /// <summary>
    /// Holds one flat plate per side, or null when that side's collider is missing or the zone type
    /// is Unknown. Container zones take the face of each wall that points into the zone; Walls
    /// zones take the opposite face, so the plates lie on the outside of the block.
    /// </summary>
    private class BoundsInfo
    {
        public Bounds? TopBound = null;
        public Bounds? RightBound = null;
        public Bounds? BottomBound = null;
        public Bounds? LeftBound = null;
        public Bounds? Borders = null;
        
        public List<Bounds> AllBounds = new List<Bounds>();

        /// <summary>
        /// Parameters come in the order left, right, top, bottom, and ZoneInfo passes them in that
        /// order. AllBounds gathers the sides that are set, and Borders spans all of them.
        /// </summary>
        public BoundsInfo(EZoneType type, in Collider lWall, in Collider rWall, in Collider tWall, in Collider bWall)
        {
            CalculateTopBounds(type, tWall);
            CalculateRightBounds(type, rWall);
            CalculateBottomBounds(type, bWall);
            CalculateLeftBounds(type, lWall);

            AllBounds.Clear();

            if (TopBound.HasValue)
                AllBounds.Add(TopBound.Value);
            if (RightBound.HasValue)
                AllBounds.Add(RightBound.Value);
            if (BottomBound.HasValue)
                AllBounds.Add(BottomBound.Value);
            if (LeftBound.HasValue)
                AllBounds.Add(LeftBound.Value);

            // Extents come from the x, y and z of the side boxes.
            Vector3 minNodeBound = Vector3.positiveInfinity;
            Vector3 maxNodeBound = Vector3.negativeInfinity;

            foreach (Bounds bounds in AllBounds)
            {
                if (bounds.min.x < minNodeBound.x)
                    minNodeBound.x = bounds.min.x;
                if (bounds.min.y < minNodeBound.y)
                    minNodeBound.y = bounds.min.y;
                if (bounds.max.x > maxNodeBound.x)
                    maxNodeBound.x = bounds.max.x;
                if (bounds.max.y > maxNodeBound.y)
                    maxNodeBound.y = bounds.max.y;
                if (bounds.min.z < minNodeBound.z)
                    minNodeBound.z = bounds.min.z;
                if (bounds.max.z > maxNodeBound.z)
                    maxNodeBound.z = bounds.max.z;
            }

            // When no side is set, min stays positive infinity and max stays negative infinity,
            // and Borders is built from those values.
            var size = maxNodeBound - minNodeBound;
            // Centred at the midpoint of min and max; e.g. min x 2 and max x 10 give size 8 and
            // centre 6.
            Borders = new Bounds((minNodeBound + maxNodeBound) / 2f, size);
        }

        /// <summary>
        /// Flattens the collider's box onto one face: zero thickness across the wall, centred along
        /// its length, at the collider's mid height. Example: a Top request on a collider spanning
        /// z 20 to 22 puts the plate at z 20, and a Bottom request puts it at z 22.
        /// </summary>
        private Bounds CalculateBounds(Collider col, EWallSide side)
        {
            Bounds bounds = col.bounds;
            
            Vector3 min = bounds.min;
            Vector3 max = bounds.max;
            Vector3 center;
            Vector3 size = bounds.size;
            
            
            center = bounds.center;
            center.y = min.y + (max.y - min.y) * 0.5f;
            
            switch (side)
            {
                case EWallSide.Top: // xz: center
                    center.x = min.x + (max.x - min.x) * 0.5f;
                    center.z = min.z;
                    size.z = 0;
                    break;
                case EWallSide.Bottom: // xz: center
                    center.x = min.x + (max.x - min.x) * 0.5f;
                    center.z = max.z;
                    size.z = 0;
                    break;
                case EWallSide.Left: // zx: center
                    center.z = min.z + (max.z - min.z) * 0.5f;
                    center.x = max.x;
                    size.x = 0;
                    break;
                case EWallSide.Right: // zx: center
                    min.z = min.z + (max.z - min.z) * 0.5f;
                    center.x = min.x;
                    size.x = 0;
                    break;
                default:
                    break;
            }

            return new Bounds(center, size);
        }
        
        /// <summary>
        /// A null collider leaves the side null. For Walls zones each side helper asks for the
        /// opposite face, which is the block's outer face.
        /// </summary>
        private void CalculateTopBounds(EZoneType type, in Collider col)
        {
            if (col == null)
                return;

            switch (type)
            {
                case EZoneType.Container:
                    TopBound = CalculateBounds(col, EWallSide.Top);
                    break;
                case EZoneType.Walls:
                    TopBound = CalculateBounds(col, EWallSide.Bottom);
                    break;
            }
        }
        
        private void CalculateBottomBounds(EZoneType type, in Collider col)
        {
            if (col == null)
                return;

            switch (type)
            {
                case EZoneType.Container:
                    BottomBound = CalculateBounds(col, EWallSide.Bottom);
                    break;
                case EZoneType.Walls:
                    BottomBound = CalculateBounds(col, EWallSide.Top);
                    break;
            }
        }

        private void CalculateRightBounds(EZoneType type, in Collider col)
        {
            if (col == null)
                return;

            switch (type)
            {
                case EZoneType.Container:
                    RightBound = CalculateBounds(col, EWallSide.Right);
                    break;
                case EZoneType.Walls:
                    RightBound = CalculateBounds(col, EWallSide.Left);
                    break;
            }
        }
        
        private void CalculateLeftBounds(EZoneType type, in Collider col)
        {
            if (col == null)
                return;

            switch (type)
            {
                case EZoneType.Container:
                    LeftBound = CalculateBounds(col, EWallSide.Left);
                    break;
                case EZoneType.Walls:
                    LeftBound = CalculateBounds(col, EWallSide.Right);
                    break;
            }
        }
    }
    
    /// <summary>
    /// Each field holds a point on a wall plane within range of the queried position, or null when
    /// no wall in that direction is close.
    /// </summary>
    public class CloseWalls
    {
        public Vector3? LeftWall = null; // –x
        public Vector3? RightWall = null; // +x
        
        public Vector3? ForwardWall = null; // +z
        public Vector3? BackwardWall = null; // –z

        public bool HasAny
            => LeftWall != null || ForwardWall != null || RightWall != null || BackwardWall != null;

        /// <summary>
        /// Single walls are tested first. A side counts as single when the two sides across from it
        /// on the other axis are empty, so Left together with Right returns Left, and Forward
        /// together with Backward returns Top. Example: Left and Forward both set fail every single
        /// test and return TopLeft. Nothing set returns Unknown.
        /// </summary>
        public EWallSide ToEWallSide()
        {
            // Одиночные стены
            if (LeftWall != null && ForwardWall == null && BackwardWall == null) return EWallSide.Left;
            if (ForwardWall != null && LeftWall == null && RightWall == null) return EWallSide.Top;
            if (RightWall != null && ForwardWall == null && BackwardWall == null) return EWallSide.Right;
            if (BackwardWall != null && RightWall == null && LeftWall == null) return EWallSide.Bottom;

            // Комбинации
            if (LeftWall != null && ForwardWall != null) return EWallSide.TopLeft;
            if (LeftWall != null && BackwardWall != null) return EWallSide.BtmLeft;
            if (RightWall != null && ForwardWall != null) return EWallSide.TopRight;
            if (RightWall != null && BackwardWall != null) return EWallSide.BtmRight;

            return EWallSide.Unknown;
        }
    }
    
    /// <summary>
    /// One zone as set up in the inspector: its type, its outer flag and up to four side colliders.
    /// </summary>
    [Serializable]
    private class ZoneInfo
    {
        [SerializeField] private string m_ZoneName = string.Empty;
        [SerializeField] private EZoneType m_ZoneType = EZoneType.Unknown;

        [SerializeField] private bool m_OuterWalls;
        [SerializeField] private Collider m_TopWall;
        [SerializeField] private Collider m_RightWall;
        [SerializeField] private Collider m_BottomWall;
        [SerializeField] private Collider m_LeftWall;

        /// <summary>
        /// The four side colliders with duplicates removed; Distinct keeps a single null when
        /// several sides are missing. Only GetCenterPoint reads this list.
        /// </summary>
        private List<Collider> m_Walls;
        
        
        public Vector3 Center { get; private set; }
        public string ZoneName => m_ZoneName;
        public bool IsOuterWalls => m_OuterWalls;
        public BoundsInfo Bounds { get; private set; }

        /// <summary>
        /// Scratch limits that each Walls-type query recomputes, with the radius already added.
        /// </summary>
        private float m_MinX;
        private float m_MaxX;
        private float m_MinZ;
        private float m_MaxZ;


        /// <summary>
        /// Must run before any check or wall query, since those read Bounds.
        /// </summary>
        public void CalculateBounds()
        {
            m_Walls = new List<Collider>();
            m_Walls.Add(m_TopWall);
            m_Walls.Add(m_RightWall);
            m_Walls.Add(m_BottomWall);
            m_Walls.Add(m_LeftWall);
            m_Walls = m_Walls.Distinct().ToList();

            Center = GetCenterPoint(m_Walls);
            Bounds = new BoundsInfo(m_ZoneType, in m_LeftWall, in m_RightWall, in m_TopWall, in m_BottomWall);
        }

        public bool CheckPointInBounds(Vector3 pos, float radius, out Vector3 fixedPosition)
        {
            fixedPosition = Vector3.positiveInfinity;
            
            switch (m_ZoneType)
            {
                case EZoneType.Container:
                    return CheckPointInBoundsContainer(pos, radius, out fixedPosition);
                case EZoneType.Walls:
                    return CheckPointInBoundsWalls(pos, radius, out fixedPosition);
            }

            return true;
        }

        public void GetCloseWalls(ref CloseWalls walls, Vector3 position, float radius)
        {
            switch (m_ZoneType)
            {
                case EZoneType.Container:
                    GetCloseWallsInContainer(ref walls, position, radius);
                    break;
                case EZoneType.Walls:
                    GetCloseWallsInWalls(ref walls, position, radius);
                    break;
            }
        }

        /// <summary>
        /// Clamps x into the range from left plus radius to right minus radius, and z into the
        /// range from bottom plus radius to top minus radius. Right is tested before left, so left
        /// wins when the gap is narrower than twice the radius. Example: left at x 0, right at x
        /// 10, radius 1, pos x -3: the right test passes untouched, then the left test moves x to
        /// 1.
        /// </summary>
        private bool CheckPointInBoundsContainer(Vector3 pos, float radius, out Vector3 fixedPosition)
        {
            bool outOfBounds = false;
            fixedPosition = Vector3.positiveInfinity;
            
            // +x right wall
            if (Bounds.RightBound is not null)
            {
                if (pos.x > Bounds.RightBound.Value.center.x - radius)
                {
                    pos.x = Bounds.RightBound.Value.center.x - radius;
                    outOfBounds = true;
                }
            }

            // -x left wall
            if (Bounds.LeftBound is not null)
            {
                if (pos.x < Bounds.LeftBound.Value.center.x + radius)
                {
                    pos.x = Bounds.LeftBound.Value.center.x + radius;
                    outOfBounds = true;
                }
            }

            // +z top wall
            if (Bounds.TopBound is not null)
            {
                if (pos.z > Bounds.TopBound.Value.center.z - radius)
                {
                    pos.z = Bounds.TopBound.Value.center.z - radius;
                    outOfBounds = true;
                }
            }

            // -z bottom wall
            if (Bounds.BottomBound is not null)
            {
                if (pos.z < Bounds.BottomBound.Value.center.z + radius)
                {
                    pos.z = Bounds.BottomBound.Value.center.z + radius;
                    outOfBounds = true;
                }
            }

            if (outOfBounds)
                fixedPosition = pos;
            
            return !outOfBounds;
        }

        /// <summary>
        /// The block is widened by the radius on each side. A point strictly between the left and
        /// right plates, and inside the widened z range, is pushed to the nearer widened z limit;
        /// ties go to the minimum. Example: plates at x 0 and 10 and at z 0 and 10, radius 1, pos
        /// (5, 9): the distances are 2 and 10, so z becomes 11. The second test then fails, because
        /// it reads the pushed z.
        /// </summary>
        private bool CheckPointInBoundsWalls(Vector3 pos, float radius, out Vector3 fixedPosition)
        {
            m_MinX = Bounds.LeftBound is null ? float.NegativeInfinity : Bounds.LeftBound.Value.center.x - radius;
            m_MaxX = Bounds.RightBound is null ? float.PositiveInfinity : Bounds.RightBound.Value.center.x + radius;
            m_MinZ = Bounds.BottomBound is null ? float.NegativeInfinity : Bounds.BottomBound.Value.center.z - radius;
            m_MaxZ = Bounds.TopBound is null ? float.PositiveInfinity : Bounds.TopBound.Value.center.z + radius;
            
            bool outOfBounds = false;
            
            fixedPosition = Vector3.positiveInfinity;
            
            // A point beyond both an x plate and a z plate, such as one inside a widened corner,
            // passes neither test and is not moved.
            if (pos.x > m_MinX + radius && pos.x < m_MaxX - radius && pos.z <= m_MaxZ && pos.z >= m_MinZ)
            {
                pos.z = m_MaxZ - pos.z < pos.z - m_MinZ ? m_MaxZ : m_MinZ;
                outOfBounds = true;
            }

            if (pos.z > m_MinZ + radius && pos.z < m_MaxZ - radius && pos.x >= m_MinX && pos.x <= m_MaxX)
            {
                pos.x = m_MaxX - pos.x < pos.x - m_MinX ? m_MaxX : m_MinX;
                outOfBounds = true;
            }

            if (outOfBounds)
                fixedPosition = pos;
            
            return !outOfBounds;
        }
        
        /// <summary>
        /// A wall counts once the point is within the radius of its plate, or past it. Its
        /// candidate is the point projected onto that plate.
        /// </summary>
        private void GetCloseWallsInContainer(ref CloseWalls walls, Vector3 pos, float radius)
        {
            // 1) точка на центральной оси с зазором radius до стены
            Vector3 cp = pos;

            // +x right wall
            if (Bounds.RightBound is not null)
            {
                if (pos.x >= Bounds.RightBound.Value.center.x - radius)
                {
                    cp.x = Bounds.RightBound.Value.center.x;
                    walls.RightWall = SelectWall(walls.RightWall, cp, pos);
                }
            }

            // -x left wall
            if (Bounds.LeftBound is not null)
            {
                if (pos.x <= Bounds.LeftBound.Value.center.x + radius)
                {
                    cp.x = Bounds.LeftBound.Value.center.x;
                    walls.LeftWall = SelectWall(walls.LeftWall, cp, pos);
                }
            }

            // Resetting cp keeps the x projection out of the z candidates.
            cp = pos;
            
            // +z top wall
            if (Bounds.TopBound is not null)
            {
                if (pos.z >= Bounds.TopBound.Value.center.z - radius)
                {
                    cp.z = Bounds.TopBound.Value.center.z;
                    walls.ForwardWall = SelectWall(walls.ForwardWall, cp, pos);
                }
            }

            // -z bottom wall
            if (Bounds.BottomBound is not null)
            {
                if (pos.z <= Bounds.BottomBound.Value.center.z + radius)
                {
                    cp.z = Bounds.BottomBound.Value.center.z;
                    walls.BackwardWall = SelectWall(walls.BackwardWall, cp, pos);
                }
            }
        }
        
        /// <summary>
        /// Uses the same two tests as CheckPointInBoundsWalls. A point nearer the top face is
        /// outside on the +z side, so the wall lies behind it and is recorded as BackwardWall;
        /// likewise, a point nearer the max x face records a LeftWall.
        /// </summary>
        private void GetCloseWallsInWalls(ref CloseWalls walls, Vector3 position, float radius)
        {
            m_MinX = Bounds.LeftBound is null ? float.NegativeInfinity : Bounds.LeftBound.Value.center.x - radius;
            m_MaxX = Bounds.RightBound is null ? float.PositiveInfinity : Bounds.RightBound.Value.center.x + radius;
            m_MinZ = Bounds.BottomBound is null ? float.NegativeInfinity : Bounds.BottomBound.Value.center.z - radius;
            m_MaxZ = Bounds.TopBound is null ? float.PositiveInfinity : Bounds.TopBound.Value.center.z + radius;
            
            // 1) точка на центральной оси с зазором radius до стены
            Vector3 cp = position;

            if (position.x > m_MinX + radius && position.x < m_MaxX - radius && position.z <= m_MaxZ && position.z >= m_MinZ)
            {
                if ((m_MaxZ - position.z) < (position.z - m_MinZ))
                {
                    cp.z = Bounds.TopBound.Value.center.z;
                    walls.BackwardWall = SelectWall(walls.BackwardWall, cp, position);
                }
                else
                {
                    cp.z = Bounds.BottomBound.Value.center.z;
                    walls.ForwardWall = SelectWall(walls.ForwardWall, cp, position);
                }
            }

            cp = position;
            
            if (position.z > m_MinZ + radius && position.z < m_MaxZ - radius && position.x >= m_MinX && position.x <= m_MaxX)
            {
                if ((m_MaxX - position.x) < (position.x - m_MinX))
                {
                    cp.x = Bounds.RightBound.Value.center.x;
                    walls.LeftWall = SelectWall(walls.LeftWall, cp, position);
                }
                else
                {
                    cp.x = Bounds.LeftBound.Value.center.x;
                    walls.RightWall = SelectWall(walls.RightWall, cp, position);
                }
            }
        }
        
        /// <summary>
        /// Keeps whichever point is nearer to position; on an exact tie the old wall stays.
        /// </summary>
        private Vector3? SelectWall(Vector3? oldWall, Vector3 newWall, Vector3 position)
        {
            return oldWall is null || Vector3.Distance(position, newWall) < Vector3.Distance(position, oldWall.Value)
                ? newWall
                : oldWall;
        }
        
        /// <summary>
        /// Null colliders map to MaxValue or MinValue, so they never become the minimum or maximum.
        /// Example: wall centres at x 0 and 10 give a centre x of 5; y is always 0.
        /// </summary>
        private Vector3 GetCenterPoint(IReadOnlyList<Collider> walls)
        {
            var minX = walls.Min(x => x != null ? x.bounds.center.x : float.MaxValue);
            var maxX = walls.Max(x => x != null ? x.bounds.center.x : float.MinValue);
            var minZ = walls.Min(x => x != null ? x.bounds.center.z : float.MaxValue);
            var maxZ = walls.Max(x => x != null ? x.bounds.center.z : float.MinValue);

            return new Vector3(minX + (maxX - minX) * 0.5f, 0.0f, minZ + (maxZ - minZ) * 0.5f);
        }
    }
}
