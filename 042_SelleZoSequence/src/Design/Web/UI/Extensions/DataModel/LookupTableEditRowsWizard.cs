/*
 * Hosts the lookup-table editing control inside a wizard page and hands it a data model and this
 * page's entity model factory on every load. The model is a deep clone of the component, taken on
 * the first request only. Cancel closes the dialog on the client. Save and cancel auto-wiring are
 * both declined, and SaveTo writes nothing back.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Data.Modeling.Design;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling.Emit;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Text;
using SelleZo.Sequence.Design.Web.UI.Extensions.Wizards;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Utils;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class LookupTableEditRowsWizard: DataModelBasePage, IComponentWizardView
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage LookupTableEditRowsPage;

        private LookupTableEditRows LookupTableEditor
        {
            get
            {
                // Looked up by id inside the wizard page template each time the property is read.
                return LookupTableEditRowsPage.FindControl<LookupTableEditRows>("LookupTableEditRowsControl");
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!IsPostBack)
            {
                DataModel = (EntityDataModel)this.Component.Clone(true);
            }

            // Reassigned on every load, including postbacks, because these plain properties are
            // not kept between requests.
            LookupTableEditor.DataModel = DataModel;
            LookupTableEditor.EntityModelFactory = EntityModelFactory;

            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
        }

        protected void OnCancelButtonClick(object sender, System.EventArgs e)
        {
            // Emits a client script that asks the top window to close this dialog; no server-side
            // state changes.
            ClientScript.RegisterClientScriptBlock(typeof(Page), "close", "top.closeDialog(window);", true);
        }

        #region IComponentWizardView Members

        public bool AutoAttachSaveEvents
        {
            get { return false; }

        }

        public bool AutoAttachCancelEvents
        {
            get { return false; }
        }

        public void SaveTo(object component)
        {

        }

        public WizardForm Wizard
        {
            get
            {
                return this.WizardForm;
            }
        }

        #endregion
    }
}
