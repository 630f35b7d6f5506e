/*
 * A debug MonoBehaviour for spawning AI harvesters and sheaves. SpawnAI takes a machine from
 * AIPlayersManager, records it in m_SpawnedAI, prepares it and runs it. KillAI despawns a machine
 * and removes it from the list. LoadLevel builds a level through IngameManager and caches the play
 * field's bounds, which the random SpawnSheaf overload samples. Holding the left mouse button
 * turns the cursor into a world point and starts a coroutine that spawns one batch. While that
 * coroutine's cooldown runs, m_SheafSpawner is non-null and blocks further batches.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Data;
using Harvesters;
using UnityEngine;

public class AIDebugManager : MonoBehaviour
{
    
    #region InspectorSettings

    [SerializeField] private AIPlayersManager  m_AIManager;
    [SerializeField] private IngameManager     m_IngameManager;
    [SerializeField] private SheafManager      m_SheafManager;
    [SerializeField] private PlantData         m_SheafType;
    [SerializeField] private Skins.SkinData    m_SkinData;
    /// <summary>
    /// The min and max radius are used only by the random-position SpawnSheaf overload. With both
    /// at 1, the radius is always 1.
    /// </summary>
    [SerializeField] private float             m_MinSheafSpawnRadius = 1f;
    [SerializeField] private float             m_MaxSheafSpawnRadius = 1f;
    /// <summary>
    /// The radius and count are used only by the mouse-driven batches.
    /// </summary>
    [SerializeField] private float             m_SpawnRadius = 1f;
    [SerializeField] private int               m_SpawnCount = 1;

    #endregion
    
    
    /// <summary>
    /// The Contains check in SpawnAI keeps each machine in this list once, even if SpawnMachine
    /// returns a machine that is already listed.
    /// </summary>
    List<HarvesterMachine> m_SpawnedAI = new List<HarvesterMachine>();
    private Bounds m_WorldBounds;
    
    
    /// <summary>
    /// This is non-null from the start of a batch until its 0.5 s wait ends, and it serves as the
    /// gate for mouse spawning.
    /// </summary>
    Coroutine m_SheafSpawner;
    
    public void SpawnAI()
    {
        HarvesterMachine aiPlayer = m_AIManager.SpawnMachine();
        
        if (!m_SpawnedAI.Contains(aiPlayer))
            m_SpawnedAI.Add(aiPlayer);

        // Reset shows the skin, so the machine needs one first, as every spawn gives it.
        aiPlayer.SetSkin(m_SkinData);
        aiPlayer.Reset();
        // The spawn point is chosen after Reset and before Run, so the machine starts from a
        // freshly picked spawn dot.
        aiPlayer.SetSpawnPoint(GetSpawnPoint());
        aiPlayer.Run();
    }

    public void KillAI(HarvesterMachine aiPlayer)
    {
        m_AIManager.DespawnPlayer(aiPlayer);
        // RemoveAll drops every entry equal to the machine. Because of the Contains check, there
        // is at most one such entry.
        m_SpawnedAI.RemoveAll(x => x == aiPlayer);
    }

    public void LoadLevel(int level)
    {
        m_IngameManager.CreateLevel(level);
        // The bounds are cached here, and the random SpawnSheaf overload depends on them.
        m_WorldBounds = m_IngameManager.PlayField.GetWorldBounds();
    }
    
    public void SpawnSheaf(PlantData type, int count)
    {
        Vector3 min = m_WorldBounds.min;
        Vector3 max = m_WorldBounds.max;

        // The height is fixed at 0, while x and z are drawn from the cached bounds' extent.
        Vector3 spawnPos = new Vector3(Random.Range(min.x,max.x), 0, Random.Range(min.z,max.z));
        SpawnSheaf(type, spawnPos, count, Random.Range(m_MinSheafSpawnRadius, m_MaxSheafSpawnRadius));
    }

    public void SpawnSheaf(PlantData type, Vector3 pos, int count, float radius)
    {
        // A null plant type returns with nothing spawned. A count of zero or less also spawns
        // nothing, because the loop never runs.
        if (type == null)
        {
            return;
        }
        
        for (int i = 0; i < count; i++)
        {
            var sheaf =  m_SheafManager.SpawnSheaf(type);
            // Offsets fill a square of side 2 × radius around pos. For example, radius 1 at
            // (5,0,5) puts x and z anywhere in [4,6].
            sheaf.Position = pos + new Vector3(Random.Range(-radius,radius), 0, Random.Range(-radius,radius));
        }
        
    }
    
    public Transform GetSpawnPoint()
    { 
        // The integer Random.Range excludes its upper bound, so the index falls in 0..Count-1.
        // With an empty list, index 0 is out of range and the indexer throws.
        return m_IngameManager.PlayField.HarvesterSpawnDots[Random.Range(0,m_IngameManager.PlayField.HarvesterSpawnDots.Count)];
    }
    
    void OnAIDeath(HarvesterMachine aiPlayer)
    {
        KillAI(aiPlayer);
    }
    
    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            // GetMouseButton is true on every frame the button is held. Throttling comes from the
            // coroutine gate, not from this check.
            SpawnSheaf(Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }

    void SpawnSheaf(Vector3 pos)
    {
        // A new batch starts only when none is pending, so holding the button spawns at most one
        // batch per 0.5 s.
        if(m_SheafSpawner == null)
            m_SheafSpawner = StartCoroutine(SheafSpawnerRoutine(pos, m_SpawnCount, m_SpawnRadius));
    }

    IEnumerator SheafSpawnerRoutine(Vector3 pos, int count, float radius)
    {

        SpawnSheaf(m_SheafType, pos, count, radius);

        // WaitForSeconds runs on scaled time, so changing Time.timeScale stretches or shrinks this
        // cooldown.
        yield return new WaitForSeconds(0.5f);

        m_SheafSpawner = null;
    }

    private void Start()
    {
        // Start builds level 1 through the IngameManager singleton rather than through LoadLevel.
        IngameManager.Instance.CreateLevel(1);
    }
}
