using System;
using System.Drawing.Design;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a reference of the form from within a workflow.
	/// </summary>
	[Serializable]
	public sealed class FormReference : WorkflowElementReference
	{
		/// <summary>
		/// Creates a default form reference.
		/// </summary>
		public FormReference()
		{
		}

		/// <summary>
		/// Creates a form reference to the specified ID.
		/// </summary>
		/// <param name="toId">The target workflow element identifier.</param>
		public FormReference(Guid toId)
			: base(toId)
		{
		}

		/// <summary>
		/// Creates a form reference to the specified ID.
		/// </summary>
		/// <param name="toId">The target workflow element identifier.</param>
		public FormReference(String toId)
			: base(toId)
		{
		}

		/// <summary>
		/// Gets the form referenced by this instance.
		/// </summary>
		[NonPersistable]
		public Form Form
		{
			// An empty target id, or a reference not inside a workflow, gives null without a
			// lookup.
			get
			{
				if (this.ToId != Guid.Empty)
				{
					Workflow workflow = Utility.WfUtil.GetWorkflow(this);
					if (workflow != null)
					{
						return workflow.GetForm(this);
					}
				}
				return null;
			}
		}
	}
}
