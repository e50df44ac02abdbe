/*
 * Declares a builder element with a read-only parent link and settable untyped state.
 */
namespace SelleZo.Sequence.Data.Modeling.Emit;

interface IEntityModelBuilderElement
{
	IEntityModelBuilderElement Parent
	{
		get;
	}
	object State
	{
		get;
		set;
	}
}
