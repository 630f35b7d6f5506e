/*
 * Tests the ComponentLookup extension methods on game objects, transforms, colliders and raycast
 * hits, using a three-level hierarchy. Each lookup remembers its first answer per object and type,
 * even a null one, so a component added later stays unseen until ClearComponentBinding or
 * ComponentLookup.ClearCache drops that memory. The tests also check which levels the own, child,
 * parent, root-parent and physics lookups search. They check that inactive children are skipped on
 * request and that a GameObject and its Transform keep separate caches.
 */
using System;
using System.Runtime.CompilerServices;
using Referencing;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Referencing
{
    public interface IProbe { }
    public sealed class Probe : MonoBehaviour, IProbe { }
    public sealed class ChildProbe : MonoBehaviour { }
    public sealed class ParentProbe : MonoBehaviour { }
    public sealed class Late : MonoBehaviour { }

    public class ComponentLookupTests
    {
        /// <summary>
        /// Builds parent, self and child objects chained by transform, with one distinct probe
        /// component on each level so every assertion can tell which level a lookup reached.
        /// </summary>
        private sealed class Family
        {
            public readonly GameObject Parent = new GameObject("parent");
            public readonly GameObject Self = new GameObject("self");
            public readonly GameObject Child = new GameObject("child");
            public readonly Probe Own;
            public readonly ChildProbe InChild;
            public readonly ParentProbe InParent;

            public Family()
            {
                Self.transform.SetParent(Parent.transform);
                Child.transform.SetParent(Self.transform);
                Own = Self.AddComponent<Probe>();
                InChild = Child.AddComponent<ChildProbe>();
                InParent = Parent.AddComponent<ParentProbe>();
            }
        }

        [Fact]
        public void GameObjectLookupsFindOwnChildAndParentComponentsAndKeepTheFirstResult()
        {
            var f = new Family();

            Assert.Same(f.Own, f.Self.GetRef<Probe>());
            Assert.Same(f.Own, f.Self.GetRef<IProbe>());
            Assert.Same(f.InChild, f.Self.GetChildRef<ChildProbe>());
            // Child lookups include the object itself: Probe lives on Self, not on Child.
            Assert.Same(f.Own, f.Self.GetChildRef<Probe>());
            Assert.Same(f.InParent, f.Self.GetParentRef<ParentProbe>());
            Assert.Same(f.InParent, f.Self.GetRootParentRef<ParentProbe>());
            // Starting from Child, the physics lookup climbs two levels to reach the ParentProbe
            // on Parent.
            Assert.Same(f.InParent, f.Child.GetPhysRef<ParentProbe>());
            Assert.Null(f.Parent.GetChildRef<Late>(false));

            Assert.Null(f.Self.GetRef<Late>());
            f.Self.AddComponent<Late>();
            // The null remembered by the earlier lookup is returned even though Late now exists on
            // Self.
            Assert.Null(f.Self.GetRef<Late>());
            // Late sits on Self, an active child of Parent, yet the null cached by the earlier
            // call with false comes back, so the include-inactive flag does not get its own cache
            // entry.
            Assert.Null(f.Parent.GetChildRef<Late>(true));

            // A cached component that was destroyed is null to the engine: the fallback goes on to the parents.
            var parentsOwn = f.Parent.AddComponent<Probe>();
            Object.DestroyImmediate(f.Own);
            Assert.Same(parentsOwn, f.Self.GetRootParentRef<Probe>());
        }

        [Fact]
        public void ChildLookupSkipsInactiveChildrenUnlessAskedAndTransformCachesAreSeparate()
        {
            var f = new Family();
            // Deactivating Child hides its ChildProbe from lookups that exclude inactive children.
            f.Child.SetActive(false);

            Assert.Null(f.Self.GetChildRef<ChildProbe>(false));
            // The Transform overload has its own cache, so this include-inactive call is not
            // answered by the null just cached on the GameObject.
            Assert.Same(f.InChild, f.Self.transform.GetChildRef<ChildProbe>(true));

            Assert.Null(f.Self.GetRef<Late>());
            var late = f.Self.AddComponent<Late>();
            // The Transform had no entry for Late yet, so it finds the new component, while the
            // GameObject below still returns its cached null.
            Assert.Same(late, f.Self.transform.GetRef<Late>());
            Assert.Null(f.Self.GetRef<Late>());
            Assert.Same(f.Own, f.Child.transform.GetParentRef<Probe>());
            Assert.Same(f.Own, f.Self.transform.GetRootParentRef<Probe>());
            Assert.Same(f.InParent, f.Self.transform.GetPhysRef<ParentProbe>());
        }

        [Fact]
        public void ColliderLookupsAndARaycastHitFallBackToTheParentOfTheHitCollider()
        {
            EngineLoop.Reset();
            var f = new Family();
            // Moving Self carries Child and its collider to z = 10, inside the 100-unit ray cast
            // from the origin along +Z; the ~0 mask covers all layers.
            f.Self.transform.position = new Vector3(0f, 0f, 10f);
            var box = f.Child.AddComponent<BoxCollider>();

            Assert.True(Physics.Raycast(Vector3.zero, Vector3.forward, out var hit, 100f, ~0));
            Assert.Same(box, hit.collider);
            // The hit collider is on Child, which has no Probe, so the lookup falls back to the
            // Probe on Self.
            Assert.Same(f.Own, hit.GetPhysRef<Probe>());
            Assert.Same(f.InChild, hit.GetPhysRef<ChildProbe>());
            Assert.Same(f.InChild, box.GetRef<ChildProbe>());
            Assert.Same(f.InParent, box.GetParentRef<ParentProbe>());
            Assert.Same(f.InParent, box.GetPhysRef<ParentProbe>());
            Assert.Same(f.InChild, f.Child.AddComponent<SphereCollider>().GetChildRef<ChildProbe>());

            Assert.Null(box.GetRef<Late>());
            f.Child.AddComponent<Late>();
            Assert.Null(box.GetRef<Late>());
            // Clearing the collider's binding drops its cached null, so the next lookup sees Late.
            box.ClearComponentBinding();
            Assert.NotNull(box.GetRef<Late>());
        }

        [Fact]
        public void Collider2DLookupsFindOwnAndParentComponents()
        {
            var f = new Family();
            var c2d = f.Child.AddComponent<Collider2D>();

            Assert.Same(f.InChild, c2d.GetRef<ChildProbe>());
            // A parent lookup from the 2D collider on Child reaches the Probe on Self.
            Assert.Same(f.Own, c2d.GetParentRef<Probe>());
            Assert.Same(f.Own, c2d.GetPhysRef<Probe>());
            Assert.Null(c2d.GetRef<Late>());
            f.Child.AddComponent<Late>();
            Assert.Null(c2d.GetRef<Late>());
        }

        [Fact]
        public void ClearingTheCacheOrABindingLetsALaterComponentBeFound()
        {
            var f = new Family();
            Assert.Null(f.Self.GetRef<Late>());
            Assert.Null(f.Self.transform.GetRef<Late>());
            var late = f.Self.AddComponent<Late>();

            f.Self.ClearComponentBinding();
            Assert.Same(late, f.Self.GetRef<Late>());
            // Clearing the GameObject binding leaves the Transform's own cached null in place.
            Assert.Null(f.Self.transform.GetRef<Late>());

            f.Self.transform.ClearComponentBinding();
            Assert.Same(late, f.Self.transform.GetRef<Late>());

            var other = new GameObject("other");
            Assert.Null(other.GetParentRef<Late>());
            other.AddComponent<Late>();
            // Clearing the cache drops the null remembered for other, so the next lookup finds its
            // Late.
            ComponentLookup.ClearCache();
            Assert.NotNull(other.GetParentRef<Late>());

            // An object whose bindings are cleared before it is destroyed is not kept by the cache.
            var released = LookUpAndDestroy();
            // Two collections around the finalizer wait let objects released by finalizers be
            // reclaimed before the weak reference is checked.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(released.IsAlive);
        }

        /// <summary>
        /// Kept out of line so the local bullet reference does not stay reachable from the calling
        /// test's frame during garbage collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference LookUpAndDestroy()
        {
            var bullet = new GameObject("bullet");
            bullet.GetRef<Probe>();
            bullet.transform.GetParentRef<Probe>();
            bullet.ClearComponentBinding();
            bullet.transform.ClearComponentBinding();
            Object.DestroyImmediate(bullet);
            return new WeakReference(bullet);
        }
    }
}
