/*
 * Edit modes for a schema tree node: none, name only, or name and type.
 */
namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public enum XmlSchemaObjectTreeNodeEditMode
	{
		None,
		Name,
		NameAndType
	}
}
