using System;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas {
	
	/// <summary>
	/// Represents event arguments of <see cref="XmlSchemaImportsEditor.RetrieveXmlSchemas"/> event.
	/// </summary>
	public sealed class XmlSchemaEventArgs : EventArgs {
		
		/// <summary>
		/// Gets or sets a value indicating the list of the XML schemas.
		/// </summary>
		public XmlSchemas XmlSchemas {
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets a value indicating the index of the selected XSD schema in the <see cref="XmlSchemas"/> list.
		/// </summary>
		public int SelectedXmlSchemaIndex {
			// Filled by the RetrieveXmlSchemas handler; -1 means no schema is selected.
			get;
			set;
		}
	}
}
