/*
 * Designer for one workflow element: it exposes the element, a wizard view, and the submit options
 * and timeout used when committing changes.
 */
using System.ComponentModel.Design;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Forms.Environment;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.ComponentModel
{
	public interface IWebWorkflowElementDesigner
	{
		WorkflowElement WorkflowElement
		{
			get;
		}

		object GetWizardView();

		void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout);
	}
}
