using Referencing;
using UnityEngine;
using Xunit;

namespace Tests.Referencing
{
    public interface IProbe { }
    public sealed class Probe : MonoBehaviour, IProbe { }
    public sealed class ChildProbe : MonoBehaviour { }
    public sealed class ParentProbe : MonoBehaviour { }
    public sealed class Late : MonoBehaviour { }

    public class ComponentLookupTests
    {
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
            Assert.Same(f.Own, f.Self.GetChildRef<Probe>());
            Assert.Same(f.InParent, f.Self.GetParentRef<ParentProbe>());
            Assert.Same(f.InParent, f.Self.GetRootParentRef<ParentProbe>());
            Assert.Same(f.InParent, f.Child.GetPhysRef<ParentProbe>());
            Assert.Null(f.Parent.GetChildRef<Late>(false));

            Assert.Null(f.Self.GetRef<Late>());
            f.Self.AddComponent<Late>();
            Assert.Null(f.Self.GetRef<Late>());
            Assert.Null(f.Parent.GetChildRef<Late>(true));
        }

        [Fact]
        public void ChildLookupSkipsInactiveChildrenUnlessAskedAndTransformCachesAreSeparate()
        {
            var f = new Family();
            f.Child.SetActive(false);

            Assert.Null(f.Self.GetChildRef<ChildProbe>(false));
            Assert.Same(f.InChild, f.Self.transform.GetChildRef<ChildProbe>(true));

            Assert.Null(f.Self.GetRef<Late>());
            var late = f.Self.AddComponent<Late>();
            Assert.Same(late, f.Self.transform.GetRef<Late>());
            Assert.Null(f.Self.GetRef<Late>());
            Assert.Same(f.Own, f.Child.transform.GetParentRef<Probe>());
            Assert.Same(f.Own, f.Self.transform.GetRootParentRef<Probe>());
            Assert.Same(f.InParent, f.Self.transform.GetPhysRef<ParentProbe>());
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
            Assert.Null(f.Self.transform.GetRef<Late>());

            f.Self.transform.ClearComponentBinding();
            Assert.Same(late, f.Self.transform.GetRef<Late>());

            var other = new GameObject("other");
            Assert.Null(other.GetParentRef<Late>());
            other.AddComponent<Late>();
            ComponentLookup.ClearCache();
            Assert.NotNull(other.GetParentRef<Late>());
        }
    }
}
