/*
 * Keeps a path of points stored oldest-first and measures distances along it backward from the
 * newest point. GetTruckPositions places trucks at successive gaps behind the head, and
 * TrimToLength drops the oldest end so the path spans a set length. Both methods write into the
 * shared _buffer scratch list, so their calls must not overlap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Trucks
{
    public class TruckChain
    {
        private readonly List<Vector3> _points = new List<Vector3>();
        /// <summary>
        /// Scratch list reused by both methods; its contents mean nothing between calls.
        /// </summary>
        private readonly List<Vector3> _buffer = new List<Vector3>();

        /// <summary>
        /// Returns the live internal list, not a copy, so a caller's edits change the path.
        /// </summary>
        public List<Vector3> Points => _points;

        public void AddNextPoint(Vector3 point)
        {
            _points.Add(point);
        }

        public void Clear()
        {
            _points.Clear();
        }

        /// <summary>
        /// Walks segments from the newest point toward the oldest. Each entry in trailDistances is
        /// the gap from the previous truck, and the first is measured from the head. For points
        /// (0,0,0),(0,0,10) and gaps [3,3], trucks land at (0,0,7) and then (0,0,4). Once the path
        /// runs out, that truck and every later one get no entry, so resultPoints can be shorter
        /// than trailDistances.
        /// </summary>
        public void GetTruckPositions(List<float> trailDistances, List<Vector3> resultPoints)
        {
            _buffer.Clear();
            resultPoints.Clear();

            // Segment start index shared across trucks, so each truck resumes on the segment where
            // the previous one stopped.
            int locPoint = _points.Count - 1;

            // Distance already covered on the current segment by earlier trucks; adding it
            // measures the next gap from that segment's start.
            float passedDistance = 0;

            foreach (float trailDistance in trailDistances)
            {
                float localTruckDistance = trailDistance + passedDistance;

                for (int i = locPoint; i >= 1; i--)
                {
                    Vector3 locCurPoint = _points[i];
                    Vector3 locNextPoint = _points[i - 1];

                    Vector3 dir = locNextPoint - locCurPoint;

                    float distance = dir.magnitude;
                    Vector3 norDir = dir.normalized;

                    if (localTruckDistance - distance <= 0)
                    {
                        passedDistance = localTruckDistance;
                        _buffer.Add(locCurPoint + norDir * localTruckDistance);

                        break;
                    }
                    else
                    {
                        // i and locPoint step down together, so later trucks never rescan segments
                        // already passed.
                        locPoint--;
                        localTruckDistance -= distance;
                    }
                }
            }

            resultPoints.AddRange(_buffer);
        }

        /// <summary>
        /// Keeps only the newest totalLength of path and replaces the older points with one cut
        /// point on the crossing segment. For points at z=0,10,20 and length 15, the buffer
        /// collects 20, 10, then the cut at 5, and reversing gives 5,10,20. A path shorter than
        /// totalLength is left unchanged.
        /// </summary>
        public void TrimToLength(float totalLength)
        {
            _buffer.Clear();
            bool filled = false;

            for (int i = _points.Count - 1; i >= 1; i--)
            {
                Vector3 locCurPoint = _points[i];
                Vector3 locNextPoint = _points[i - 1];

                Vector3 dir = locNextPoint - locCurPoint;

                float distance = dir.magnitude;

                totalLength -= distance;
                _buffer.Add(locCurPoint);
                
                if (totalLength <= 0)
                {
                    Vector3 norDir = dir.normalized;
                    
                    // totalLength is zero or negative here, so distance + totalLength is the part
                    // of this segment still needed.
                    _buffer.Add(locCurPoint + norDir * (distance + totalLength));
                    filled = true;
                    break;
                }
            }

            if (!filled)
                return;

            _points.Clear();

            // The buffer is newest-first, so it is copied back in reverse to restore oldest-first
            // order.
            for (int i = _buffer.Count - 1; i >= 0; i--)
            {
                _points.Add(_buffer[i]);
            }
        }
    }
}
