/*
 * Abstract Behavior Designer action for harvester AI: each subclass reports a NodeType, and
 * NodeEnabled is always true.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using HarvestIO.AILogic;

public abstract class AIAction : Action, IHarvesterAI
{
	public SharedActiveLogic ActiveLogic = EActiveAILogic.AllDisabled;
	
	public abstract EActiveAILogic NodeType { get; }
	
	public bool NodeEnabled => true;
}
