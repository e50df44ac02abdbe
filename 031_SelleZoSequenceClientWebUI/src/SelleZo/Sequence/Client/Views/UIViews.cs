using System;
using System.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Client.Views
{
	// The views the explorer shows by name; each takes the view model of the same name as its
	// DataContext. Invalidate makes a view rebuild itself from its model on the next render.

	public interface INotificationUIView : IUIView
	{
	}

	public interface IToolBarUIView : IUIView
	{
		void Invalidate();
	}

	public interface ITabsUIView : IUIView
	{
		void Invalidate();
	}

	public interface IWorkflowStageBarUIView : IUIView
	{
		void Invalidate();
	}

	public interface IWorkflowTreeUIView : IUIView
	{
		/// <summary>
		/// The value of the selected node.
		/// </summary>
		string SelectedValue { get; }

		void Invalidate();
	}

	public interface IActivityPropertiesUIView : IUIView
	{
	}

	public interface IWorkflowPropertiesUIView : IUIView
	{
	}

	public interface IMessagePropertiesUIView : IUIView
	{
	}

	public interface ITaskPropertiesUIView : IUIView
	{
	}

	public interface IExternalLinksUIView : IUIView
	{
	}

	public interface IWorkflowDiagramUIView : IUIView
	{
	}

	public interface IProcessWallUIView : IUIView
	{
	}

	public interface IMessageDetailsUIView : IUIView
	{
	}

	public interface ICreateMessageUIView : IUIView
	{
	}

	public interface IAddMessageRecipientsUIView : IUIView
	{
	}

	public interface IReassignMessageRecipientsUIView : IUIView
	{
	}

	public interface IRecallMessageRecipientsUIView : IUIView
	{
	}

	public interface IMessageRecipientsTreeUIView : IUIView
	{
	}

	public interface IActivityRollbackConfirmationUIView : IUIView
	{
	}

	public interface IDelegationStartConfirmationUIView : IUIView
	{
	}

	/// <summary>
	/// The view of a form activity's form: DataBinding asks its model's controller for the rows
	/// of the page, sort and search the view shows, which are then set through Data.
	/// </summary>
	public interface IFormUIView : IUIView
	{
		event EventHandler DataBinding;

		Form Form { get; set; }

		object FormOwner { get; set; }

		FormDataView Data { set; }

		bool IsSubForm { get; set; }

		int PageSize { get; }

		int PageIndex { get; set; }

		string OrderBy { get; set; }

		ListSortDirection OrderDirection { get; set; }

		DbDataSourceExecutionFilter SearchCriteria { get; }
	}

	public interface ITaskFormUIView : IFormUIView
	{
	}
}
