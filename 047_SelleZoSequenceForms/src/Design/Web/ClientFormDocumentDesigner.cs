/*
 * Snapshot of a whole form document for the client: Initialize turns the root designer's document
 * into a list of client element designers.
 */
using System.Web;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class ClientFormDocumentDesigner
	{
		ClientFormElementDesignerCollection designers;

		public ClientFormDocumentDesigner()
		{
		}

		public ClientFormElementDesignerCollection AddedElements
		{
			get;
			set;
		}
		
		public ClientFormElementDesignerCollection ModifiedElements
		{
			get;
			set;
		}
		
		public ClientFormElementDesignerCollection RemovedElements
		{
			get;
			set;
		}

		/// <summary>
		/// The setter drops any value, so the list can only come from Initialize and stays null
		/// until it is called.
		/// </summary>
		public ClientFormElementDesignerCollection Designers
		{
			get { return designers; }
			set { }
		}

		/// <summary>
		/// Each call replaces the list with a new one built from the current document contents.
		/// </summary>
		internal void Initialize(FormDocumentDesigner rootDesigner)
		{
			designers = new ClientFormElementDesignerCollection();
			designers.Initialize(rootDesigner.Document);
		}

	}
}
