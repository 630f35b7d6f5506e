/*
 * Behavior Designer idle action: while its node is enabled, it turns the harvester by a random
 * angle after a random delay, and it always reports Running. Its priority is float.MinValue, the
 * lowest value a float can hold.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Harvesters;
using AILogic = HarvestIO.AILogic;
using UnityEngine;

public class HarvesterIdle : AIAction
{
    private HarvesterMachine m_Harvester;
    private float m_Time;
    
    public SharedFloat MinTurnAngle = -90.0f;
    public SharedFloat MaxTurnAngle = 90.0f;
    public SharedFloat MinCourseChangePeriod = 1.0f;
    public SharedFloat MaxCourseChangePeriod = 1.0f;
    
    public override AILogic.EActiveAILogic NodeType => AILogic.EActiveAILogic.Idling;
    public override float GetPriority() => float.MinValue;

    public override void OnAwake()
    {
        base.OnAwake();

        m_Harvester = GetComponent<HarvesterMachine>();
    }

    public override TaskStatus OnUpdate()
    {
        if (NodeEnabled)
        {
            // m_Time starts at 0, so the first enabled update turns at once.
            m_Time -= Time.deltaTime;

            if (m_Time <= 0.0f)
            {
                // The new heading is the current one plus a random offset in the configured range,
                // by default plus or minus 90.
                m_Harvester.TurnTo(m_Harvester.CurrentDirection + Random.Range(MinTurnAngle.Value, MaxTurnAngle.Value));
                m_Time = UnityEngine.Random.Range(MinCourseChangePeriod.Value, MaxCourseChangePeriod.Value);
            }
        }

        return TaskStatus.Running;
    }
}
