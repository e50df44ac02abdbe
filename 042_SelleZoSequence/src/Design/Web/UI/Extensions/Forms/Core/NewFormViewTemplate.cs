using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Forms.Activities;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    /// <summary>
    /// Implements the base page for form view templates.
    /// </summary>
    public class NewFormViewTemplate : ComponentDesignerView<IFormDefinition>
    {
        FormViewTemplate formViewTemplate;

        protected CreationModeSelection CreationModeSelection;
        protected TextBox NameTextBox;

        /// <summary>
        /// Gets the form view template that is created in this step.
        /// </summary>
        /// <value>The form view template.</value>
        internal FormViewTemplate FormViewTemplate
        {
            get { return this.formViewTemplate; }
        }

        /// <summary>
        /// Implements the SaveTo method of the <see cref="IComponentDesignerView"/>.
        /// </summary>
        /// <param name="component"></param>
        public override void SaveTo(IFormDefinition component)
        {
            this.CreationModeSelection.ViewName = this.NameTextBox.Text;
            this.CreationModeSelection.SaveTo(component);
            this.formViewTemplate = this.CreationModeSelection.FormViewTemplate;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!this.IsPostBack)
            {
                // Proposed only on the first request so that a name the user typed survives
                // postbacks.
                this.NameTextBox.Text = FormViewTemplateDesignTimeHelper.GetNewViewName(this.Component, "View1", null);
            }

            base.OnPreRender(e);
        }

        /// <summary>
        /// Rejects a name that an existing view already uses, ignoring case and surrounding spaces.
        /// </summary>
        protected void ValidateViewName(object source, ServerValidateEventArgs args)
        {
            var component = this.Component;
            var name = args.Value.Trim();

            // Trimmed here, while SaveTo uses the raw text box value.
            args.IsValid = !component.Template.Views.Any(v => v.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
