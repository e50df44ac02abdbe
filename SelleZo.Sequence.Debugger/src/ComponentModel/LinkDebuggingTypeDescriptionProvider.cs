using System;
using System.ComponentModel;
using System.Linq;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// The debugger's properties of a link: the link's properties, the activities it joins, and
	/// whether the debugging service holds a break point on it.
	/// </summary>
	public class LinkDebuggingTypeDescriptionProvider : TypeDescriptionProvider
	{
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			var link = (Link)instance;
			var descriptor = new DebuggingTypeDescriptor();
			descriptor.AddProperties("Link", link);
			descriptor.Add("Link", "Joins", () => WorkflowDebuggingTypeDescriptionProvider.LinkText(link));

			var debugging = WorkflowDebuggingTypeDescriptionProvider.Engine.GetService<IWorkflowDebuggingService>();
			if (debugging != null && link.Workflow != null)
			{
				descriptor.Add("Break points", "Break point", () => debugging.GetBreakPoints(link.Workflow.Id).Any(b => b.LinkId == link.Id));
			}
			return descriptor;
		}
	}
}
