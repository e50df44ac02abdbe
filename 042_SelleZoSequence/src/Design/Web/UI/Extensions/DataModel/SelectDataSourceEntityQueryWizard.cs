/*
 * A wizard page shell for choosing an existing entity query. It runs as a wizard window, resolves
 * components through the "DataModel" resolution service, and declines both save and cancel
 * auto-wiring. SaveTo writes nothing back to the component.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
    public class SelectDataSourceEntityQueryWizard : DataModelBasePage, IComponentWizardView
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage DataSourceTypePage;

        #region IComponentWizardView Members

        public bool AutoAttachSaveEvents
        {
            get { return false; }

        }

        public bool AutoAttachCancelEvents
        {
            get { return false; }
        }

        public WizardForm Wizard
        {
            get
            {
                return WizardForm; 
            }
        }        

        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.WizardWindow; }
        }

        /// <summary>
        /// Found by id in the first wizard page each time it is read.
        /// </summary>
        private EntityQueryList QueryList
        {
            get
            {
                return WizardForm.WizardPages[0].FindControl<EntityQueryList>("EntityQueryList") ;
            }
        }

        public void SaveTo(object component)
        {
        }
        #endregion

        /// <summary>
        /// Components resolve under the "DataModel" key, the same key the new-query wizard uses.
        /// </summary>
        protected override IComponentResolutionService CreateComponentResolutionService()
        {
            return new ComponentResolutionService("DataModel");
        }

        /// <summary>
        /// Does nothing beyond the base pre-render.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

    }
}
