/*
 * Tracks items in a Unity CullingGroup against one camera, using a fixed static array of 1000
 * bounding spheres. Each added item receives a slot index that it passes back for position updates
 * and visibility queries. Items added before Awake are queued and registered when Awake runs.
 * Freed slots go onto a free list and are reused before the used range grows. All state is static,
 * and OnDestroy disposes the culling group.
 */
using System.Collections.Generic;
using Data.Contracts;
using UnityEngine;

namespace Visibility
{
    public class VisibilitySystem : MonoBehaviour
    {
        [SerializeField]
        [EditorExtensions.Attributes.Auto]
        private Camera         _visibilityTestCamera;
        
        /// <summary>
        /// The culling group is given this array, so later writes to it change what is tested
        /// without another SetBoundingSpheres call.
        /// </summary>
        private static readonly BoundingSphere[] Spheres = new BoundingSphere[1000];

        private static readonly List<int> AvailableIndicies = new List<int>();
        private static readonly HashSet<IVisibilityItem> AddedItems = new HashSet<IVisibilityItem>();
        private static readonly HashSet<IVisibilityItem> _beforeAwakeItems = new HashSet<IVisibilityItem>();

        private static int _maxIndex = 0;
        private static CullingGroup _cullingGroup;
        private static bool _awakeRan = false;

        
        private void Awake()
        {
            _cullingGroup = new CullingGroup
            {
                targetCamera = _visibilityTestCamera,
            };
            _cullingGroup.SetBoundingSpheres(Spheres);
            _cullingGroup.SetBoundingSphereCount(_maxIndex);
            _awakeRan = true;

            // Replays items queued before Awake; with _awakeRan now set, they take the normal
            // path.
            foreach (var item in _beforeAwakeItems)
            {
                AddVisibilityItem(item);
            }
            _beforeAwakeItems.Clear();
        }

        public static void AddVisibilityItem(IVisibilityItem item)
        {
            if (!_awakeRan)
            {
                // The queue is a HashSet, so adding the same item twice before Awake queues it
                // only once.
                _beforeAwakeItems.Add(item);
                return;
            }
            
            if (AddedItems.Contains(item))
            {
                Debug.LogWarning("VisibilitySystem:: Item is already added to the system");
                return;
            }

            int index;
            // Freed slots are reused newest first; for example, after freeing 3 and then 7, the
            // next two adds get 7 and then 3.
            if (AvailableIndicies.Count > 0)
            {
                var lastIndex = AvailableIndicies.Count - 1;
                index = AvailableIndicies[lastIndex];
                AvailableIndicies.RemoveAt(lastIndex);
            }
            else
            {
                // With no freed slot, the next unused slot is taken and the tested count grows by
                // one.
                index = _maxIndex;

                _maxIndex += 1;

                _cullingGroup.SetBoundingSpheres(Spheres);
                _cullingGroup.SetBoundingSphereCount(_maxIndex);

                // At this point index equals Spheres.Length: the item gets no sphere and the count
                // goes back to the array's length.
                if (_maxIndex > Spheres.Length)
                {
                    Debug.LogError("VisibilitySystem:: Too many spheres, increase the array size");
                    item.VisibilityIndex = -1;
                    _maxIndex = Spheres.Length;
                    _cullingGroup.SetBoundingSphereCount(_maxIndex);
                    return;
                }
            }

            // A reused slot holds the previous item's sphere until this write. The tested count
            // never shrinks, so freed slots keep being tested.
            Spheres[index] = new BoundingSphere
            {
                radius = item.VisibilityRadius,
                position = item.Position,
            };
            item.VisibilityIndex = index;
            AddedItems.Add(item);
        }

        public static void UpdateVisibilityPosition(int index, Vector3 position)
        {
            // BoundingSphere is a struct, so it is copied out, changed and written back into the
            // array.
            var sphere = Spheres[index];
            sphere.position = position;
            Spheres[index] = sphere;
        }

        public static void RemoveVisibilityItem(IVisibilityItem item)
        {
            if (!_awakeRan)
            {
                _beforeAwakeItems.Remove(item);
                return;
            }
            
            if (!AddedItems.Contains(item) || item.VisibilityIndex == -1)
            {
                Debug.LogWarning("VisibilitySystem:: Item is not added to the system");
                return;
            }

            // The item keeps its VisibilityIndex after removal, while its slot is already on the
            // free list for the next add.
            AvailableIndicies.Add(item.VisibilityIndex);
            AddedItems.Remove(item);
        }

        public static bool IsItemVisible(int index)
        {
            // -1 marks an item that got no slot; such an item is reported as never visible.
            if (index == -1)
            {
                return false;
            }

            return _cullingGroup.IsVisible(index);
        }

        private void OnDestroy()
        {
            _cullingGroup?.Dispose();
            _cullingGroup = null;
        }
    }

    /// <summary>
    /// Extension methods that let an item call the system with its own index and position.
    /// </summary>
    public static class VisibilitySystemExt
    {
        public static void UpdateVisibilityPosition(this IVisibilityItem item)
        {
            VisibilitySystem.UpdateVisibilityPosition(item.VisibilityIndex, item.Position);
        }
        
        public static bool IsVisible(this IVisibilityItem item)
        {
            return VisibilitySystem.IsItemVisible(item.VisibilityIndex);
        }

        public static void AddToVisibilitySystem(this IVisibilityItem item)
        {
            VisibilitySystem.AddVisibilityItem(item);
        }
        
        public static void RemoveFromVisibilitySystem(this IVisibilityItem item)
        {
            VisibilitySystem.RemoveVisibilityItem(item);
        }
    }
}
