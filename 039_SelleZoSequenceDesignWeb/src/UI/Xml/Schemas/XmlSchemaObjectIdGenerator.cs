/*
 * Hands out increasing numeric ids as strings, keeping the counter in the supplied StateBag so
 * numbering carries on wherever that bag is kept; NewIdAttribute wraps the next id in a namespaced
 * id attribute.
 */
using System.Globalization;
using System.Web.UI;
using System.Xml;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	internal class XmlSchemaObjectIdGenerator : IXmlSchemaObjectIdGenerator {
		
		private XmlDocument idGeneratorXmlDocument;
		private StateBag bag;
		
		internal XmlSchemaObjectIdGenerator(StateBag bag) {
			this.bag = bag;
		}
		
		string IXmlSchemaObjectIdGenerator.NewId() {
			return NewId();
		}
		
		XmlAttribute IXmlSchemaObjectIdGenerator.NewIdAttribute() {
			return NewIdAttribute();
		}
		
		private XmlAttribute NewIdAttribute() {
			// One document is created lazily and reused to create every id attribute.
			if (idGeneratorXmlDocument == null) {
				idGeneratorXmlDocument = new XmlDocument();
			}
			
			XmlAttribute idAttr = idGeneratorXmlDocument.CreateAttribute("sqd", "id", "http://vendor.example/sequence/2008/03/xsd/design");
			idAttr.Value = NewId();
			
			return idAttr;
		}
		
		private string NewId() {
			// A missing counter counts as 0, so the first id is "1"; a stored 4 is saved as 5 and
			// "5" is returned.
			int val = (int)(bag["NewId"] ?? 0);
			bag["NewId"] = ++val;
			return val.ToString(CultureInfo.InvariantCulture);
		}
	}
}
