using System;
using SelleZo.Sequence.Client.Models;

namespace SelleZo.Sequence.Client.Controllers
{
	/// <summary>
	/// Controller of an activity instance: its tree node, its tabs, and the execution of the
	/// activity through the container's root workflow controller.
	/// </summary>
	public class ActivityController : Controller
	{
		private IHierarchyProvider hierarchyProvider;
		private ITabsProvider tabsProvider;

		public ActivityController(ActivityInstance activityInstance, IServiceProvider container)
			: base(container)
		{
			ActivityInstance = activityInstance;
		}

		public ActivityInstance ActivityInstance { get; }

		public IHierarchyProvider HierarchyProvider
		{
			get { return DefaultHierarchyProvider; }
		}

		public ITabsProvider TabsProvider
		{
			get { return DefaultTabsProvider; }
		}

		protected virtual IHierarchyProvider DefaultHierarchyProvider
		{
			get { return hierarchyProvider ?? (hierarchyProvider = new ActivityHierarchyProvider(this)); }
		}

		protected virtual ITabsProvider DefaultTabsProvider
		{
			get { return tabsProvider ?? (tabsProvider = new ActivityTabsProvider(this)); }
		}

		/// <summary>
		/// Runs the activity; returns the command of the view to show next, or null.
		/// </summary>
		public IDelegateCommand<bool> ExecuteActivity(ActivityExecutionContext context, bool forceCloseActivity, bool forceRedirect)
		{
			return Container.GetService<RootWorkflowController>().ExecuteActivity(context, forceCloseActivity, forceRedirect);
		}
	}
}
