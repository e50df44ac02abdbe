/*
 * Response to a designer action. It carries the action name, the selected element and buffers of
 * added, modified and removed elements, plus an optional action list. The buffer getters create
 * empty collections on first read, so they can be appended to without null checks.
 */
using System.Collections.Generic;
using System.Web;
using SelleZo.Sequence.Forms.Design;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design.Web
{
	public class FormDocumentDesignerActionResponse : FormDocumentResponse
	{
		private string actionName;
		private string selectedElementId;

		// post buffers

		private ClientFormDocumentFragmentCollection addedElements;
		private ClientFormElementFragmentCollection modifiedElements;
		private List<string> removedElements;

		public FormDocumentDesignerActionResponse()
		{
		}

		public string ActionName
		{
			get { return actionName; }
			set { actionName = value; }
		}

		public string SelectedElementId
		{
			get { return selectedElementId; }
			set { selectedElementId = value; }
		}

		/// <summary>
		/// Created on first read, so a response where nothing was added still gives an empty
		/// collection rather than null.
		/// </summary>
		public ClientFormDocumentFragmentCollection AddedElements
		{
			get
			{
				if (this.addedElements == null)
				{
					this.addedElements = new ClientFormDocumentFragmentCollection();
				}
				return this.addedElements;
			}
			// Assignments are ignored; callers fill the collection returned by the getter, as the
			// action scope's Populate does.
			set
			{
			}
		}

		public ClientFormElementFragmentCollection ModifiedElements
		{
			get
			{
				if (this.modifiedElements == null)
				{
					this.modifiedElements = new ClientFormElementFragmentCollection();
				}
				return this.modifiedElements;
			}
			set
			{
			}
		}

		public List<string> RemovedElements
		{
			get
			{
				if (this.removedElements == null)
				{
					this.removedElements = new List<string>();
				}
				return this.removedElements;
			}
			set
			{
			}
		}

		public ClientDesignerActionListCollection ActionList
		{
			get;
			set;
		}
	}
}
