/*
 * Contract that supplies new identifiers, either as plain strings or as XML attributes.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
	public interface IXmlSchemaObjectIdGenerator
	{
		string NewId();

		XmlAttribute NewIdAttribute();
	}
}
