namespace HarvestIO.AILogic
{
	/// <summary>
	/// A harvester AI task (action or conditional) that belongs to one logic group.
	/// </summary>
	public interface IHarvesterAI
	{
		EActiveAILogic NodeType { get; }
	}
}
