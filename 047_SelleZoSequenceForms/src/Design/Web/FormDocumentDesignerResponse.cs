/*
 * Response that carries the client designers for a whole document or for a given set of elements.
 */
using System.Collections.Generic;
using System.Web;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class FormDocumentDesignerResponse : FormDocumentResponse
	{
		ClientFormElementDesignerCollection designers;

		public FormDocumentDesignerResponse()
		{
		}

		/// <summary>
		/// Created on first read, so serializing a response that was never initialized gives an
		/// empty list.
		/// </summary>
		public ClientFormElementDesignerCollection Designers
		{
			get
			{
				if (designers == null)
				{
					designers = new ClientFormElementDesignerCollection();
				}
				return designers;
			}
			set { }
		}

		/// <summary>
		/// Both overloads replace any earlier list rather than appending to it.
		/// </summary>
		internal void InitializeDesigners(FormDocumentDesigner formDesigner)
		{
			this.designers = new ClientFormElementDesignerCollection();
			this.designers.Initialize(formDesigner.Document);
		}

		internal void InitializeDesigners(IEnumerable<IFormElement> elements)
		{
			this.designers = new ClientFormElementDesignerCollection();
			this.designers.Initialize(elements);
		}
	}
}
