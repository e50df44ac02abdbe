using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions
{
    public partial class CaseEffortEditor : SolutionDesignerViewBase<HotOperationSolution>
    {
        #region implemented abstract members of SolutionDesignerViewBase
        public override void SaveTo(HotOperationSolution hotOperationSolution)
        {
            // Nothing is written while any validator on the page fails, so the solution keeps its
            // previous effort.
            if (!Page.IsValid)
            {
                return;
            }

            // if text box is empty save null
            if (string.IsNullOrEmpty(EffortTextBox.Text))
            {
                hotOperationSolution.Effort = null;
                return;
            }

            // A value that does not parse as a short leaves effort at zero, so zero is stored rather
            // than an error.
            short effort;
            short.TryParse(EffortTextBox.Text, out effort);
            hotOperationSolution.Effort = effort;
        }
        #endregion

        #region overridden methods
        protected override void OnPreRender(EventArgs e)
        {
            // Only the first render copies the stored effort into the box, so later postbacks keep
            // what the user typed.
            if (!Initialized)
            {
               if (Solution.Effort.HasValue)
               {
                  EffortTextBox.Text = Solution.Effort.Value.ToString();
               }
               Initialized = true;
            }
        }
        #endregion
    }
}
