/*
 * Adds a node for a message activity instance under the given parent node, then adds one child
 * node for each message instance of that activity.
 */
using System.Globalization;
using SelleZo.Sequence.Client.Controllers;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Client.Models
{
	/// <summary>
	/// The node of a message activity instance with one child node per message instance.
	/// </summary>
	public class MessageActivityHierarchyProvider : ActivityHierarchyProvider
	{
		public MessageActivityHierarchyProvider(ActivityController controller)
			: base(controller)
		{
		}

		public override void Populate(HierarchyItem parent, object model)
		{
			// The model must be an ActivityInstance; any other type fails the cast with an
			// InvalidCastException.
			var activityInstance = (ActivityInstance)model;
			var activityItem = CreateActivityHierarchyItem(parent, activityInstance);
			parent.Nodes.Add(activityItem);
			PopulateMessageNodes(activityItem, activityInstance);
		}

		protected void PopulateMessageNodes(HierarchyItem parent, ActivityInstance activityInstance)
		{
			foreach (MessageInstance messageInstance in activityInstance.MessagesInstances)
			{
				// Each message node shows the subject as its title, holds the id formatted with
				// the invariant culture as its value, and keeps the message instance itself as its
				// tag.
				parent.Nodes.Add(new HierarchyItem
				{
					Title = messageInstance.Subject,
					Value = messageInstance.Id.ToString(CultureInfo.InvariantCulture),
					Tag = messageInstance
				});
			}
		}
	}
}
