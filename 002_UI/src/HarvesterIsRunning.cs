/*
 * Behavior Designer condition that succeeds while the shared harvester reports IsRunning, and
 * fails otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Harvesters;

public class HarvesterIsRunning : Conditional
{
    public SharedGameObject HarvesterGO;

    private HarvesterMachine m_Harvester;

    public override void OnStart()
    {
        base.OnStart();

        // The component is fetched again each time the task starts, so a changed shared GameObject
        // is picked up.
        m_Harvester = HarvesterGO.Value.GetComponent<HarvesterMachine>();
    }


    public override TaskStatus OnUpdate()
    {
        return m_Harvester.IsRunning ? TaskStatus.Success : TaskStatus.Failure;
    }
}
