/*
 * A designer view that edits a solution's name, alias and description. The first render copies the
 * solution's values into the text boxes, then sets Initialized. The alias falls back to the name
 * when the alias is empty. SaveTo writes the three boxes back only after that initialization. A
 * server validator rejects a name that another solution already uses, ignoring case.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Solutions
{
    public class SolutionDetails: SolutionDesignerViewBase<Solution>, IComponentDesignerView
    {
        #region Fields

        protected System.Web.UI.WebControls.TextBox NameTextBox;
        protected System.Web.UI.WebControls.RegularExpressionValidator Regularexpressionvalidator1;
        protected System.Web.UI.WebControls.CustomValidator UniqueSolutionNameValidator;
        protected System.Web.UI.WebControls.TextBox AliasTextBox;
        protected System.Web.UI.WebControls.TextBox DescriptionTextBox;

        #endregion

        #region Public Methods

        internal string Name
        {
            get {
                EnsureChildControls();
                return NameTextBox.Text;
            }
        }

        internal string Alias
        {
            get {
                EnsureChildControls();
                return AliasTextBox.Text;
            }
        }

        internal string Description
        {
            get {
                EnsureChildControls();
                return DescriptionTextBox.Text;
            }
        }

        #endregion

        #region Life Cycle Methods

        protected override void OnPreRender(EventArgs e)
        {
            // Ensure we register the clientside version of the validation
            this.RegisterControlOnClient(NameTextBox);
            // Client-side validation is registered on every render, not only the first.
            this.RegisterControlOnClient(AliasTextBox);

            // This runs only on the first render, so postbacks keep the user's edited text instead
            // of reloading the solution.
            if (!Initialized)
            {
                NameTextBox.Text = Solution.Name;
                //if Alias is empty write the name instead.
                AliasTextBox.Text = string.IsNullOrEmpty(Solution.Alias) ? Solution.Name : Solution.Alias;
                DescriptionTextBox.Text = Solution.Description;

                Initialized = true;
            }

            base.OnPreRender(e);
        }

        #endregion
    
        #region Event Handlers

        protected void OnUniqueSolutionNameValidatorValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // The edited solution itself is excluded by reference, so keeping its own name passes.
            // "ORDERS" fails when a different solution is named "Orders".
            bool exists = SequencePage.Engine.GetService<IWorkflowDefinitionService>().Solutions.Any(s => s != Solution && string.Equals(s.Name, Name, StringComparison.InvariantCultureIgnoreCase));
            args.IsValid = !exists;
        }

        #endregion

        #region Public Methods

        public override void SaveTo(Solution solution)
        {
            // Nothing is written before the first render has loaded the boxes; otherwise empty
            // defaults would overwrite the solution.
            if (Initialized)
            {
                solution.Name = NameTextBox.Text;
                solution.Alias = AliasTextBox.Text;
                solution.Description = DescriptionTextBox.Text;
            }
        }

        #endregion

        #region IComponentDesignerView implementation

        void IComponentDesignerView.SaveTo(object component)
        {
            SaveTo((Solution)component);
        }

        #endregion
    }
}
