/*
 * Fills its own transform with a grid of PlantData instances. GenerateTile clears old children,
 * then places plantsCountX × plantsCountZ plants at the cell centres of a sizeX × sizeZ rectangle
 * centred on the local origin. Each plant gets a random offset, then the random rotate and scale
 * modifiers. Clear uses DestroyImmediate, so it also works outside play mode.
 */
using Data;
using UnityEngine;

public class PlantsTile : MonoBehaviour {


    public PlantData PlantData;
    
    [EditorExtensions.Attributes.Auto]
    [SerializeField] private long _totalPlantCost;
    public long TotalPlantCost => _totalPlantCost;
    
    public float sizeX = 4;
    public float sizeZ = 4;
    public int plantsCountX = 10;
    public int plantsCountZ = 10;
    public float delta = .5f;

    /// <summary>
    /// GenerateTile assigns this before calling Clear, and Clear depends on it.
    /// </summary>
    private Transform fieldRoot;

    public void GenerateTile() {
        fieldRoot = this.transform;
        Clear();

        // With size 4 and count 10, the step is 0.4 and the start is -2. The centres fall at -1.8,
        // -1.4, … 1.8.
        var stepX = sizeX / plantsCountX;
        var stepZ = sizeZ / plantsCountZ;
        var startX = -sizeX / 2f;
        var startZ = -sizeZ / 2f;

        Vector3 pos = new Vector3(startX, 0,startZ);
        
        for (var x = 0; x < plantsCountX; x++) {
            pos.x = startX + (stepX/2 + x * stepX);
            
            for (var z = 0; z < plantsCountZ; z++) {
                // The prefab is requested once per plant, not once per tile.
                var plantPrefab = PlantData.GetPlantPrefab();
                var mods = PlantData.PlantModifiers;
                var plant = GameObject.Instantiate(plantPrefab, fieldRoot);
                pos.z = startZ + (stepZ/2 + z * stepZ);
                // With delta 0.5, each plant shifts by up to ±0.25 on x and z.
                var deltaX = UnityEngine.Random.Range( -delta/2, delta/2);
                var deltaZ = UnityEngine.Random.Range( -delta/2, delta/2);
                plant.transform.localPosition = new Vector3(pos.x + deltaX, pos.y, pos.z + deltaZ);

                if (mods != null && mods.Count > 0) {
                    // Modifiers apply in list order. Several rotate or scale entries add up.
                    foreach (var mod in mods) {
                        if (mod.plantModifierType == EPlantModifier.RotateY) {
                            var angles = plant.transform.localRotation.eulerAngles;
                            var rot    = plant.transform.localRotation;
                            angles.y += UnityEngine.Random.Range(mod.valueFrom, mod.valueTo);
                            rot.eulerAngles = angles;
                            plant.transform.localRotation = rot;
                        }
                        else if (mod.plantModifierType == EPlantModifier.Scale) {
                            var scale = plant.transform.localScale;
                            var add   = UnityEngine.Random.Range(mod.valueFrom, mod.valueTo);
                            // The same random amount is added to every axis.
                            scale.x += add;
                            scale.y += add;
                            scale.z += add;
                            plant.transform.localScale = scale;
                        }
                    }
                }
            }
        }
		
    }

    public void Clear() {
        // GetComponentsInChildren includes the root itself and, by default, only active objects.
        var transforms = fieldRoot.GetComponentsInChildren<Transform>();
        for (var i = 0; i < transforms.Length; i++) {
            // This skips the root and any object named "PlantsTileCreator". The null check covers
            // transforms already destroyed along with a parent earlier in this loop.
            if (!fieldRoot.Equals(transforms[i]) && transforms[i] != null && transforms[i].name != "PlantsTileCreator")
                GameObject.DestroyImmediate(transforms[i].gameObject);
        }
    }
}
