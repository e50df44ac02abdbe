using System;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Client.UI;
using SelleZo.Sequence.Client.Views;

namespace SelleZo.Sequence.Client
{
	/// <summary>
	/// The explorer application hosting the controllers: its services (views, navigation,
	/// commands), the controller of the workflow instance, the root view whose regions show the
	/// views, and the controller and view shown last.
	/// </summary>
	public interface IWorkflowExplorer : IServiceProvider
	{
		WorkflowExplorerDisplayMode DisplayMode { get; set; }

		WorkflowController RootController { get; }

		IWorkflowExplorerUIView RootView { get; }

		Controller ActiveController { get; }

		UIViewContext ActiveView { get; }

		/// <summary>
		/// True while RestoreApplicationState rebuilds the views of a postback.
		/// </summary>
		bool InRestoringApplicationState { get; }

		event EventHandler ActiveControllerChanged;

		/// <summary>
		/// Opens what the request names (workflow, activity or message instance) with its default view.
		/// </summary>
		void ProcessRequest(IWorkflowRequest request);

		/// <summary>
		/// Opens what the request names with the named view.
		/// </summary>
		void ProcessView(string viewName, IWorkflowRequest request);

		object[] SaveApplicationState();

		void RestoreApplicationState(object[] state, System.Collections.Specialized.NameValueCollection requestValues);
	}

	public enum WorkflowExplorerDisplayMode
	{
		Normal = 0,

		/// <summary>
		/// A workflow instance is open: the explorer shows its tabs.
		/// </summary>
		WorkflowInstance = 2,

		/// <summary>
		/// The explorer shows the workflow's diagram.
		/// </summary>
		Diagram = 3,

		/// <summary>
		/// The explorer hosts a single activity instance (opened from an inbox item).
		/// </summary>
		SingleHosting,
		// The studio's debugger diagram (002) shows a diagram reloaded after a step in this mode.
		Reload
	}

	/// <summary>
	/// The configuration the explorer runs with; its name tells the hosting ("Mobile"...).
	/// </summary>
	public interface IWorkflowExplorerConfiguration
	{
		string Name { get; }
	}
}
