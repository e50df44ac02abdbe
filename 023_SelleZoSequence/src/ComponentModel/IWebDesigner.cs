/*
 * Web designer: initialized with a component, it returns views by WebDesignerWindowType.
 */
namespace SelleZo.Sequence.ComponentModel
{
	public interface IWebDesigner
	{
		object Component { get; }
		void Initialize(object component);
		object GetView(WebDesignerWindowType viewType);
	}
}
