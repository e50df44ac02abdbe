/*
 * Defines an editor contract whose only member exposes the root Binding.
 */
namespace SelleZo.Sequence.Dynamic.ComponentModel
{
	interface IBindingEditor
	{
		Binding RootBinding { get; }
	}
}
