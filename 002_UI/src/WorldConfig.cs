/*
 * Holds world dimensions. Each Awake stores itself as the static Instance, so the last one
 * awakened wins.
 */
using UnityEngine;

public class WorldConfig : MonoBehaviour
{

    protected static WorldConfig _instance;
    public static WorldConfig Instance => _instance;

    public Rect WorldDimensions;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {

    }
}
