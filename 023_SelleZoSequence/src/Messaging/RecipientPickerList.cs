/*
 * Base for recipient picker lists. Subclasses return items for a search context carrying the
 * provider, an expression, paging values and search text.
 */
using System;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Globalization;

namespace SelleZo.Sequence.Messaging
{
	[Serializable]
	public abstract class RecipientPickerList : WorkflowElement, INamedWorkflowElement
	{
		protected RecipientPickerList()
		{ }

		[LocalizableMember]
		public string Name
		{
			// The public Name is read localized, while the INamedWorkflowElement name reads the
			// raw stored value.
			get { return GetLocalized<string>("Name"); }
			set { Set("Name", value); }
		}

		/// <summary>
		/// Searching is supported unless a subclass overrides this.
		/// </summary>
		public virtual bool SupportsSearching { get { return true; } }

		public abstract RecipientPickerListType RecipientType { get; }

		string INamedWorkflowElement.Name { get { return Get<string>("Name"); } }

		public abstract System.Collections.Generic.IList<RecipientPickerListItem> GetRecipients(RecipientPickerListSearchContext context);
	}

	public class RecipientPickerListItem
	{
		public string Name { get; set; }
		public int Id { get; set; }
		public string Email { get; set; }
	}

	public class RecipientPickerListSearchContext
	{
		public IServiceProvider Provider { get; set; }
		public RuntimeExpression Expression { get; set; }
		public int Page { get; set; }
		public int Rows { get; set; }
		public string Search { get; set; }
		public int TotalCount { get; set; }
	}
}
