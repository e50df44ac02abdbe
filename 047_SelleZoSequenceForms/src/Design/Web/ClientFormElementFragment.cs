using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Web
{
	/// <summary>
	/// The new client view of one element of the document that changed: the element's id and
	/// the designers of its content.
	/// </summary>
	public class ClientFormElementFragment
	{
		private ClientFormElementDesignerCollection elements;

		public ClientFormElementFragment()
		{
		}

		public string ElementId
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
	/// A list of <see cref="ClientFormElementFragment"/> objects.
	/// </summary>
	public sealed class ClientFormElementFragmentCollection : List<ClientFormElementFragment>
	{
		public ClientFormElementFragmentCollection()
		{
		}
	}
}
