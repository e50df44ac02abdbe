using System;
using System.Globalization;
using SelleZo.Sequence.Client.Controllers;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// The tree node of an activity instance: titled by its activity, valued by the instance id,
	/// and opening the controller's default view when clicked.
	/// </summary>
	public class ActivityHierarchyProvider : IHierarchyProvider
	{
		public ActivityHierarchyProvider(ActivityController controller)
		{
			Controller = controller;
		}

		protected ActivityController Controller { get; }

		protected IServiceProvider Container
		{
			get { return Controller.Container; }
		}

		public virtual void Populate(HierarchyItem parent, object model)
		{
			parent.Nodes.Add(CreateActivityHierarchyItem(parent, (ActivityInstance)model));
		}

		/// <summary>
		/// Makes the node without adding it to the parent.
		/// </summary>
		protected virtual HierarchyItem CreateActivityHierarchyItem(HierarchyItem parent, ActivityInstance activityInstance)
		{
			return new HierarchyItem
			{
				Title = activityInstance.Activity.Name,
				Value = activityInstance.Id.ToString(CultureInfo.InvariantCulture),
				Tag = activityInstance,
				DefaultCommand = Controller.DefaultViewCommand
			};
		}
	}
}
