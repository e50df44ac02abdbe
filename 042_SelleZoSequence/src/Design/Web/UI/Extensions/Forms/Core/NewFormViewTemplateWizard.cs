/*
 * Hosts the wizard that adds a view to a form definition. The wizard works on a private clone of
 * the form's data model and on a design-time entity model factory built on that clone. Data merged
 * during the wizard therefore changes only the copy until SaveTo writes the data sources and the
 * serialized entity model back. When OK succeeds, the page returns the new view's Id to the
 * opening dialog through a small script and ends the response.
 */
using System.IO;
using System.Text;
using System.Web.UI;
using System.Xml;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Core;
using SelleZo.Sequence.Forms.Design.Activities;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core
{
    public class NewFormViewTemplateWizard : ComponentPage<IFormDefinition>, IComponentDesignerView, IDataModel
    {
        EntityDataModel dataModel;
        DesigntimeEntityModelFactory entityModelFactory;

        protected ValidationSummary PageValidationSummary;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage ItemsPage;
        protected UpdateProgress UpdateProgress1;

        #region Properties

        public EntityDataModel DataModel
        {
            get
            {
                // Clones once, on first access; it stays null if the form has no data model, which
                // also keeps EntityModelFactory null.
                if (this.dataModel == null && this.Component.DataModel != null)
                {
                    var sourceModel = this.Component.DataModel;
                    var modelCopy = new EntityDataModel();
                    sourceModel.CloneTo(modelCopy);
                    this.dataModel = modelCopy;
                }

                return this.dataModel;
            }
        }

        public DesigntimeEntityModelFactory EntityModelFactory
        {
            get
            {
                if (this.entityModelFactory == null)
                {
                    EntityDataModel dataModel = this.DataModel;
                    if (dataModel != null)
                    {
                        this.entityModelFactory = new DesigntimeEntityModelFactory(dataModel, this.Host);
                    }
                }

                return this.entityModelFactory;
            }
        }

        /// <summary>
        /// Depends on the active wizard page holding a control with this ID.
        /// </summary>
        private NewFormViewTemplate NewFormViewTemplate
        {
            get
            {
                return this.WizardForm.ActivePage.FindControl<NewFormViewTemplate>("NewFormViewTemplate");
            }
        }

        #endregion Properties

        #region Methods

        public override void OnHostCreated()
        {
            base.OnHostCreated();
            // Registers the page's validation summary as a host service so other components can
            // obtain it.
            base.Host.AddService(typeof(ValidationSummary), this.PageValidationSummary);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Wired after the base call has created the child controls.
            this.WizardForm.OkButtonClick += OnOkButtonClick;
        }

        private void OnOkButtonClick(object sender, System.EventArgs e)
        {
            if (TrySave())
            {
                // The script sets window.returnValue to an object holding the new view's Id,
                // JS-encoded, then closes the dialog via top.closeDialog; Response.End stops the
                // rest of the page from rendering.
                this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                this.Response.Write("window.returnValue=");
                this.Response.Write("{ Id: " + JsUtil.EncloseJsValueString(this.NewFormViewTemplate.FormViewTemplate.Id.ToString()) + " };");
                this.Response.Write("\n");
                this.Response.Write("top.closeDialog(window);\n");
                this.Response.Write("\n//-->\n</script></head><body></body></html>");
                this.Response.End();
            }
        }

        #endregion Methods

        #region IDataModel Members

        public void SaveTo(object component)
        {
            // Does nothing when there is no data model to work on.
            var entityModelFactory = this.EntityModelFactory;
            if (entityModelFactory != null)
            {
                var formDefinition = (IFormDefinition)component;

                // Runs before the copy-back, so anything the view's SaveTo adds to the copied
                // model or factory is included.
                this.NewFormViewTemplate.SaveTo(formDefinition);

                var newDataModel = this.DataModel;
                var dataModel = formDefinition.DataModel;

                // The form's data sources are replaced entirely by those of the copy.
                dataModel.DataSources.Clear();
                foreach (var ds in newDataModel.DataSources)
                {
                    dataModel.DataSources.Add(ds);
                }

                // The factory's entity model is serialized and stored as the form's entity model
                // fragment.
                var stringBuilder = new StringBuilder();
                using (var writer = XmlWriter.Create(stringBuilder))
                {
                    entityModelFactory.WriteTo(writer);
                }

                dataModel.EntityModelFragment = stringBuilder.ToString();

                // Add FormViewTemplate in DesignerEditContext in datatable
                base.Host.CurrentEditContext.SubmitChangesOptions.ApplyDataTableChanges = true;
            }
        }

        #endregion IDataModel Members
    }
}
