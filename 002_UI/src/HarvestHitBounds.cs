/*
 * Behavior Designer conditional that succeeds when the harvester machine's IfHitBounds reports
 * true and fails otherwise. It logs an error during awake if the game object has no
 * HarvesterMachine.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Harvesters;

public class HarvestHitBounds : Conditional
{
    private HarvesterMachine machine;
    
    public override void OnAwake()
    {
        base.OnAwake();
        
        machine = gameObject.GetComponent<HarvesterMachine>();
        if (machine == null)
        {
            Debug.LogError("Unable to get harvest machine from current behaviour!");
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (machine.IfHitBounds())
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
