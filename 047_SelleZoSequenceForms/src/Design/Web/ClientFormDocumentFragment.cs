using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Web
{
	/// <summary>
	/// Elements added to the document, for the client: where they go (relative to a reference
	/// control's region or a reference element) and their designers.
	/// </summary>
	public class ClientFormDocumentFragment
	{
		private ClientFormElementDesignerCollection elements;

		public ClientFormDocumentFragment()
		{
		}

		public string ReferenceControlId
		{
			get;
			set;
		}

		public int ReferenceRegionIndex
		{
			get;
			set;
		}

		public string ReferenceElementId
		{
			get;
			set;
		}

		public ClientFormElementLocation Location
		{
			get;
			set;
		}

		/// <summary>
		/// Created on first read; the setter ignores the value.
		/// </summary>
		public ClientFormElementDesignerCollection Elements
		{
			get
			{
				if (this.elements == null)
				{
					this.elements = new ClientFormElementDesignerCollection();
				}
				return this.elements;
			}
			set
			{
			}
		}
	}

	/// <summary>
	/// A list of <see cref="ClientFormDocumentFragment"/> objects.
	/// </summary>
	public sealed class ClientFormDocumentFragmentCollection : List<ClientFormDocumentFragment>
	{
		public ClientFormDocumentFragmentCollection()
		{
		}
	}
}
