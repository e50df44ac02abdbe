/*
 * Marks an activity that exposes a MethodDefinition through a read-only Method property.
 */
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Activities
{
	public interface IDynamicMethodActivity
	{
		MethodDefinition Method { get; }
	}
}
