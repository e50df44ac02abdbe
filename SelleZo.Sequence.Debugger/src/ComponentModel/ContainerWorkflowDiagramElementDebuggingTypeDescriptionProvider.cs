using System;
using System.ComponentModel;
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence.Diagnostics.ComponentModel
{
	/// <summary>
	/// The debugger's properties of a container's shape on a diagram: the shape's properties and
	/// the diagram that draws the container's own flow.
	/// </summary>
	public class ContainerWorkflowDiagramElementDebuggingTypeDescriptionProvider : TypeDescriptionProvider
	{
		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			var element = (ContainerWorkflowDiagramElement)instance;
			var descriptor = new DebuggingTypeDescriptor();
			descriptor.AddProperties("Container", element);
			descriptor.Add("Container", "Diagram", () => element.DiagramRef.Diagram == null ? null : element.DiagramRef.Diagram.Name);
			return descriptor;
		}
	}
}
