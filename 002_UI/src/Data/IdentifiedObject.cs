/*
 * Abstract asset base that gives subclasses a serialized string identifier, which they can write
 * and others can only read through Id.
 */
using UnityEngine;

namespace Data
{
        public abstract class IdentifiedObject : ScriptableObject
        {
                [SerializeField, EditorExtensions.Attributes.UniqueIdentifier] protected string _id;
                public string Id => _id;
        }
}
