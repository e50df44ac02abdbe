using System;
using System.Xml.Serialization;
using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence
{
	//WorkflowElement is because we need to the instance to act as an IExtensibleWorkflowElement.
	[Serializable()]
	sealed class WorkflowElementExtensionData 
		: WorkflowElement
	{
		public WorkflowElementExtensionData()
		{
		}
	}
}
