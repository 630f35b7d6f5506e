// Stand-in for UnityEngine.Physics: ray and line queries, and the per-frame step (body motion, then trigger messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        internal const float GravityY = -9.81f;

        private static readonly List<Collider> s_Colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();

        internal static void Register(Collider collider) => s_Colliders.Add(collider);
        internal static void Register(Rigidbody body) => s_Bodies.Add(body);

        // ----- queries -----

        /// <summary>Nearest hit along the ray on an enabled collider of an active object whose layer is in the mask
        /// (triggers included). Colliders the ray starts inside are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float length = direction.magnitude;
            if (!(length > 1e-12f) || maxDistance < 0f) return false;
            Vector3 dir = direction / length;
            bool found = false;
            float best = maxDistance;
            foreach (var c in s_Colliders)
            {
                if (c.m_Destroyed || c.m_GameObject == null) continue;
                if ((layerMask & (1 << c.m_GameObject.layer)) == 0) continue;
                if (!c.IsLive || !c.TryGetWorldShape(out WorldShape shape)) continue;
                if (!ShapeMath.Raycast(shape, origin, dir, best, out float t, out Vector3 n)) continue;
                if (found && t >= best) continue;
                found = true;
                best = t;
                hitInfo.m_Collider = c;
                hitInfo.m_Normal = n;
            }
            return found;
        }

        /// <summary>Raycast from 'start' towards 'end', no farther than 'end'.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            float length = d.magnitude;
            if (!(length > 1e-12f)) { hitInfo = default; return false; }
            return Raycast(start, d / length, out hitInfo, length, layerMask);
        }

        /// <summary>Queries and steps always read the transforms as they are, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }

        /// <summary>Broadphase tuning; the stand-in's broadphase needs none.</summary>
        public static void RebuildBroadphaseRegions(Bounds worldBounds, int subdivisions) { }

        // ----- the step -----

        private struct Entry
        {
            public Collider Collider;
            public Rigidbody Body;
            public bool Trigger;
            public WorldShape Shape;
        }

        private sealed class Contact
        {
            public Collider A, B;
            public Rigidbody BodyA, BodyB;
            public int Seen;
        }

        private enum TriggerMessage { Enter, Stay, Exit }

        private static Entry[] s_Entries = new Entry[64];
        private static float[] s_Keys = new float[64];
        private static int[] s_Order = new int[64];
        private static readonly List<int> s_OpenBodies = new List<int>();
        private static readonly List<int> s_OpenStatics = new List<int>();
        private static readonly Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();
        private static readonly List<(int, int)> s_Ended = new List<(int, int)>();
        private static readonly List<(Contact contact, TriggerMessage message)> s_Events = new List<(Contact, TriggerMessage)>();
        private static readonly List<MonoBehaviour> s_Recipients = new List<MonoBehaviour>();
        private static int s_Step;

        /// <summary>One physics step: moves the free bodies, then finds the overlapping pairs (one a trigger, one with
        /// a body) and sends OnTriggerEnter / Stay / Exit. Nothing happens while time stands still.</summary>
        internal static void Step()
        {
            float dt = Time.deltaTime;
            if (!(dt > 0f)) return;
            MoveBodies(dt);
            s_Step++;
            FindTouchingPairs();
            EndLostContacts();
            Dispatch();
        }

        private static void MoveBodies(float dt)
        {
            s_Bodies.RemoveAll(b => b.m_Destroyed);
            for (int i = 0; i < s_Bodies.Count; i++)
            {
                Rigidbody b = s_Bodies[i];
                if (b.m_GameObject == null || b.isKinematic || !b.m_GameObject.activeInHierarchy) continue;
                b.Integrate(dt);
            }
        }

        /// <summary>Sort-and-sweep along x: every collider is tested against the open colliders with a body, and the
        /// ones with a body also against the open ones without; pairs of two static colliders are never looked at.</summary>
        private static void FindTouchingPairs()
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            int n = 0;
            foreach (var c in s_Colliders)
            {
                if (!c.IsLive || !c.TryGetWorldShape(out WorldShape shape)) continue;
                if (n == s_Entries.Length)
                {
                    Array.Resize(ref s_Entries, n * 2);
                    Array.Resize(ref s_Keys, n * 2);
                    Array.Resize(ref s_Order, n * 2);
                }
                ref Entry e = ref s_Entries[n];
                e.Collider = c;
                e.Body = c.attachedRigidbody;
                e.Trigger = c.isTrigger;
                e.Shape = shape;
                s_Keys[n] = shape.Min.x;
                s_Order[n] = n;
                n++;
            }
            Array.Sort(s_Keys, s_Order, 0, n);
            s_OpenBodies.Clear();
            s_OpenStatics.Clear();
            for (int k = 0; k < n; k++)
            {
                int i = s_Order[k];
                float x = s_Entries[i].Shape.Min.x;
                Sweep(s_OpenBodies, i, x);
                if (s_Entries[i].Body != null)
                {
                    Sweep(s_OpenStatics, i, x);
                    s_OpenBodies.Add(i);
                }
                else s_OpenStatics.Add(i);
            }
            for (int i = 0; i < n; i++) s_Entries[i] = default;
        }

        /// <summary>Drops the open colliders that end before x and tests the rest against entry i.</summary>
        private static void Sweep(List<int> open, int i, float x)
        {
            int kept = 0;
            for (int r = 0; r < open.Count; r++)
            {
                int j = open[r];
                if (s_Entries[j].Shape.Max.x < x) continue;
                open[kept++] = j;
                Consider(ref s_Entries[i], ref s_Entries[j]);
            }
            open.RemoveRange(kept, open.Count - kept);
        }

        private static void Consider(ref Entry a, ref Entry b)
        {
            if (!a.Trigger && !b.Trigger) return;
            if (a.Body is null && b.Body is null) return;
            if (ReferenceEquals(a.Body, b.Body)) return;   // parts of one body never trigger each other
            if (!ShapeMath.BoundsOverlap(a.Shape, b.Shape) || !ShapeMath.Overlap(a.Shape, b.Shape)) return;

            bool swap = a.Collider.GetInstanceID() > b.Collider.GetInstanceID();
            ref Entry first = ref swap ? ref b : ref a;
            ref Entry second = ref swap ? ref a : ref b;
            var key = (first.Collider.GetInstanceID(), second.Collider.GetInstanceID());
            if (s_Contacts.TryGetValue(key, out Contact contact))
            {
                s_Events.Add((contact, TriggerMessage.Stay));
            }
            else
            {
                contact = new Contact { A = first.Collider, B = second.Collider };
                s_Contacts.Add(key, contact);
                s_Events.Add((contact, TriggerMessage.Enter));
            }
            contact.BodyA = first.Body;
            contact.BodyB = second.Body;
            contact.Seen = s_Step;
        }

        /// <summary>Pairs not seen this step end: OnTriggerExit when both colliders are still in play; a pair whose
        /// collider was disabled, deactivated or destroyed is dropped silently.</summary>
        private static void EndLostContacts()
        {
            s_Ended.Clear();
            foreach (var pair in s_Contacts)
                if (pair.Value.Seen != s_Step) s_Ended.Add(pair.Key);
            foreach (var key in s_Ended)
            {
                Contact contact = s_Contacts[key];
                s_Contacts.Remove(key);
                if (contact.A.IsLive && contact.B.IsLive) s_Events.Add((contact, TriggerMessage.Exit));
            }
        }

        private static void Dispatch()
        {
            try
            {
                for (int i = 0; i < s_Events.Count; i++)
                {
                    var (contact, message) = s_Events[i];
                    string name = message == TriggerMessage.Enter ? "OnTriggerEnter" : message == TriggerMessage.Stay ? "OnTriggerStay" : "OnTriggerExit";
                    Deliver(contact.A, contact.BodyA, contact.B, name);
                    Deliver(contact.B, contact.BodyB, contact.A, name);
                }
            }
            finally { s_Events.Clear(); }
        }

        /// <summary>Sends the message to the behaviours on the collider's object and, when it is another object, on
        /// its body's object.</summary>
        private static void Deliver(Collider self, Rigidbody body, Collider other, string message)
        {
            if (self.m_Destroyed || other.m_Destroyed) return;
            GameObject own = self.m_GameObject;
            SendToObject(own, message, other);
            if (body != null && !other.m_Destroyed && !self.m_Destroyed)
            {
                GameObject bodyObject = body.m_GameObject;
                if (bodyObject != null && !ReferenceEquals(bodyObject, own)) SendToObject(bodyObject, message, other);
            }
        }

        private static void SendToObject(GameObject go, string message, Collider other)
        {
            if (go == null) return;
            s_Recipients.Clear();
            foreach (var c in go.ComponentList)
                if (c is MonoBehaviour mb) s_Recipients.Add(mb);
            // Delivery never re-enters itself, so the shared list is safe to walk while the messages run.
            for (int i = 0; i < s_Recipients.Count; i++)
            {
                MonoBehaviour mb = s_Recipients[i];
                if (other.m_Destroyed) return;
                if (mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                EngineLoop.Send(mb, message, other);
            }
        }
    }
}
