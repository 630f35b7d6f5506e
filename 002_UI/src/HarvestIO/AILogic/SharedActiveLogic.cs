/*
 * Lets EActiveAILogic serve as a Behavior Designer shared variable, converting implicitly from a
 * plain value.
 */
using BehaviorDesigner.Runtime;

namespace HarvestIO.AILogic
{
	public class SharedActiveLogic : SharedVariable<EActiveAILogic>
	{
			public static implicit operator SharedActiveLogic( EActiveAILogic value )
			{
				return new SharedActiveLogic() {mValue = value};
			}
	}
}
