/*
 * Thin wrappers over GameObject.Instantiate that cast the cloned Object back to the prefab's type.
 */
using UnityEngine;

public static class SRInstantiate
{
    public static T Instantiate<T>(T prefab) where T : Component
    {
        return (T) GameObject.Instantiate(prefab);
    }

    public static GameObject Instantiate(GameObject prefab)
    {
        return (GameObject) GameObject.Instantiate(prefab);
    }

    /// <summary>
    /// The overload with position and rotation places the clone at spawn.
    /// </summary>
    public static T Instantiate<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
    {
        return (T) GameObject.Instantiate(prefab, position, rotation);
    }
}
