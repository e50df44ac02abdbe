/*
 * Base view for solution designers: S must be a Solution, the workflow definition service is read
 * from the host, and the designer's component is cast to S.
 */
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Runtime;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
	public abstract class SolutionDesignerViewBase<S> : ComponentDesignerView<S> where S : Solution
	{
		protected IWorkflowDefinitionService WorkflowDefinitionService
		{
			get
			{
				return Host.GetService<IWorkflowDefinitionService>();
			}
		}

		protected S Solution
		{
			get
			{
				return (S)Host.Designer.Component;
			}
		}
	}
}
