/*
 * Abstract Behavior Designer conditional for harvester AI: each subclass reports a NodeType, and
 * ActiveLogic defaults to AllDisabled.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using HarvestIO.AILogic;

public abstract class AIConditional : Conditional, IHarvesterAI
{
	public SharedActiveLogic ActiveLogic = EActiveAILogic.AllDisabled;
	
	public abstract EActiveAILogic NodeType { get; }
}
