/*
 * A designer view for a hot operation solution that leaves saving to its allocation rules editor.
 * SaveTo passes the solution straight to that child editor. Pre-render only sets the Initialized
 * flag once, since the view has no controls of its own to load.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using System.Linq.Expressions;
using Expr = System.Linq.Expressions;
using SelleZo.Sequence.Management;
using SelleZo.Sequence.Design.ObjectExpressions;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Plans
{
    public class PlanEditor : SolutionDesignerViewBase<HotOperationSolution>
    {
        protected AllocationRulesEditor AllocationEditor;

        #region Public Methods
        public override void SaveTo(HotOperationSolution workflowElement)
        {
            AllocationEditor.SaveTo(workflowElement);
        }

        #endregion Public Methods

        protected override void OnPreRender(EventArgs e)
        {
            if (!Initialized)
            {

                Initialized = true;
            }
        }
    }
}
