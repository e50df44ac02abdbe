using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace SelleZo.Sequence.Views
{
	/// <summary>
	/// The order a view sorts its rows in; None leaves the view's own order.
	/// </summary>
	public enum SortDirection
	{
		None = 0,
		Ascending = 1,
		Descending = 2
	}

	/// <summary>
	/// What a view service reads: the page asked for and its sort; after the read, the number of
	/// rows the view holds in all and on the page returned.
	/// </summary>
	[Serializable]
	public class ViewSettings
	{
		public ViewSettings()
		{
			PageNum = 1;
			PageSize = 25;
		}

		public int PageNum { get; set; }

		public int PageSize { get; set; }

		public string SortField { get; set; }

		public SortDirection SortDirection { get; set; }

		/// <summary>
		/// Dates are shown as they are stored instead of in the current user's time.
		/// </summary>
		public bool IgnoreUserTime { get; set; }

		public int TotalRows { get; set; }

		public int CurrentRows { get; set; }

		public SortExpression SortExpression { get; set; }

		public Query.FilterExpression FilterExpression { get; set; }
	}

	/// <summary>
	/// The period of a message list, counted back from today; Custom uses FromDate and ToDate.
	/// </summary>
	public enum ViewSettingsPeriod
	{
		All = 0,
		Today = 1,
		Yesterday = 2,
		ThisWeek = 3,
		LastWeek = 4,
		ThisMonth = 5,
		LastMonth = 6,
		Custom = 7
	}

	public enum WorkflowInstanceViewStatus
	{
		All = 0,
		Open = 1,
		Active = 2,
		Close = 3
	}

	/// <summary>
	/// Which of the user's workflow instances a view lists: those the user created, owns, is
	/// currently working on, or both created and owns.
	/// </summary>
	public enum WorkflowInstancesViewType
	{
		All = 0,
		Creator = 1,
		Owner = 2,
		Both = 3,
		Current = 4
	}

	public enum MessageInstanceViewType
	{
		All = 0,
		Inbox = 1,
		InProgress = 2,
		Completed = 3,
		Terminated = 4,
		MyActions = 5
	}

	public enum MessageInstanceViewItemType
	{
		All = 0,
		Inbox = 1,
		Task = 2,
		Notification = 3
	}

	/// <summary>
	/// A list that can be filtered by field values and by a filter expression.
	/// </summary>
	public class FilteredViewSettings : ViewSettings
	{
		public string SearchString { get; set; }

		public Dictionary<string, object> FilterFields { get; set; }
	}

	public class WorkflowInstancesViewSettings : FilteredViewSettings
	{
		public WorkflowInstanceViewStatus WorkflowInstanceState { get; set; }

		public WorkflowInstancesViewType ViewType { get; set; }

		public Guid WorkflowSpaceId { get; set; }

		/// <summary>
		/// The variables whose values each row carries.
		/// </summary>
		public WorkflowVariable[] PropagationFields { get; set; }

		public Dictionary<WorkflowQuickSearchField, object> QuickSearchFields { get; set; }
	}

	public class MessagesViewSettings : FilteredViewSettings
	{
		public MessagesViewSettings()
		{
			ToDate = DateTime.MaxValue;
		}

		public MessageInstanceViewType MessageInstanceViewType { get; set; }

		public MessageInstanceViewItemType MessageInstanceViewItemType { get; set; }

		public string SearchFrom { get; set; }

		public string SearchSubject { get; set; }

		public string SearchBody { get; set; }

		public ViewSettingsPeriod Period { get; set; }

		public DateTime FromDate { get; set; }

		public DateTime ToDate { get; set; }

		public Guid WorkflowSpaceId { get; set; }

		/// <summary>
		/// The names of the variables whose values each row carries.
		/// </summary>
		public string[] PropagationFields { get; set; }

		public bool IncludeReminders { get; set; }
	}

	/// <summary>
	/// The messages of a group's members; CascadeDown takes in the groups below it.
	/// </summary>
	public class GroupMessagesViewSettings : MessagesViewSettings
	{
		public int GroupId { get; set; }

		public bool CascadeDown { get; set; }
	}

	public class WorkflowTemplatesViewSettings : ViewSettings
	{
		public Guid CategoryId { get; set; }

		public string SearchWorkflowName { get; set; }
	}

	public class DelegationsViewSettings : ViewSettings
	{
		public bool ShowHistory { get; set; }

		/// <summary>
		/// The user whose delegations are listed.
		/// </summary>
		public int ViewUserIdDelegations { get; set; }
	}

	/// <summary>
	/// A view of engine data: it makes the settings a read takes, and reads the rows they select.
	/// </summary>
	public interface IViewService
	{
		ViewSettings CreateViewSettings();

		ObjectDataReader GetView(ViewSettings settings);
	}

	/// <summary>
	/// The distinct values a column of a view holds under the settings' filters.
	/// </summary>
	public interface IColumnValuesViewService
	{
		List<object> GetColumnValues(string columnName, ViewSettings settings);
	}

	public interface IWorkflowInstancesViewService : IViewService { }

	public interface IWorkflowInstancesColumnValuesViewService : IColumnValuesViewService { }

	public interface IWorkflowInstancesAggregationViewService : IViewService { }

	public interface IWorkflowInstancesAggregationByOwnerViewService : IViewService { }

	public interface IWorkflowTemplatesViewService : IViewService { }

	public interface IMessageViewService : IViewService { }

	public interface IMessagesColumnValuesViewService : IColumnValuesViewService { }

	public interface IMessagesAggregationViewService : IViewService { }

	public interface IGroupMessagesViewService : IViewService { }

	public interface IGroupMessagesColumnValuesViewService : IColumnValuesViewService { }

	public interface IDelegatorsViewService : IViewService { }

	public interface IDelegationsViewService : IViewService { }

	/// <summary>
	/// The workflow categories: CategoryId, CategoryName and ParentId (Guid.Empty for a root); and
	/// the ids of the workflow spaces that a category holds.
	/// </summary>
	public interface IWorkflowCategoriesViewService
	{
		IDataReader GetAllCategories();

		ICollection<Guid> GetWorkflowSpaceIds(Guid categoryId);
	}

	/// <summary>
	/// One field a view is ordered by.
	/// </summary>
	[Serializable]
	public sealed class SortField
	{
		public SortField(string fieldName, ListSortDirection direction)
		{
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentNullException(nameof(fieldName));

			FieldName = fieldName;
			Direction = direction;
		}

		public string FieldName { get; }

		public ListSortDirection Direction { get; }

		/// <summary>The field's name, as the flowtime grid reads it.</summary>
		public string Field
		{
			get { return FieldName; }
		}
	}

	/// <summary>
	/// The fields a view is ordered by, first one first.
	/// </summary>
	[Serializable]
	public class SortExpression
	{
		private readonly List<SortField> fields = new List<SortField>();

		public IList<SortField> Fields
		{
			get { return fields; }
		}

		public void AddField(string fieldName, ListSortDirection direction)
		{
			fields.Add(new SortField(fieldName, direction));
		}

		/// <summary>The fields, as the flowtime grid reads them.</summary>
		public IList<SortField> SortFields
		{
			get { return fields; }
		}

		public bool IsEmpty
		{
			get { return fields.Count == 0; }
		}

		/// <summary>Adds a field in a view's sort direction; None sorts ascending.</summary>
		public void AddSortField(string fieldName, SortDirection direction)
		{
			AddField(fieldName, direction == SortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending);
		}

		public void Accept(ViewQueryVisitor visitor)
		{
			visitor.Visit(this);
		}
	}

	/// <summary>
	/// Turns a view's sort and filter into a data source's own query text.
	/// </summary>
	public abstract class ViewQueryVisitor
	{
		public virtual void Visit(SortExpression expression)
		{
		}

		public virtual void Visit(Query.FilterExpression expression)
		{
		}
	}
}
