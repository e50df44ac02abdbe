/*
 * Declares design-time hooks called with an entity model builder: load, optionally from an XML
 * inspector node, and save into such a node.
 */
using SelleZo.Sequence.Data.Modeling.Emit;
using System.Xml.Linq;

namespace SelleZo.Sequence.Data.Modeling.Design;

public interface IDesigntimeEntityModelInspector
{
	void OnLoad(EntityModelBuilder builder);
	void OnLoad(EntityModelBuilder builder, XElement inspectorNode);
	void OnSave(EntityModelBuilder builder, XElement inspectorNode);
}
