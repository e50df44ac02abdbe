/*
 * Contract for a schema tree view exposing the schema set, current schema, root object and
 * selected node.
 */
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public interface IXmlSchemaTreeView
	{
		XmlSchemas XmlSchemas { get; }

		XmlSchema XmlSchema { get; }

		XmlSchemaObject XmlSchemaRootObject { get; }

		IXmlSchemaObjectTreeNode SelectedObject { get; }
	}
}
