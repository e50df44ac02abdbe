/*
 * Supplies the smart-tag actions for RadPersistenceManager: an entry that opens the configuration
 * wizard, then the base list's items. The skin chooser is turned off and no skin is reported.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    public class RadPersistenceManagerActionList : RadWebControlDesignerActionList
    {
        private readonly RadPersistenceManagerDesigner _designer;

        #region Constructors

        public RadPersistenceManagerActionList(RadPersistenceManagerDesigner designer, IComponent component)
            : base(designer, component)
		{
			_designer = designer;
		}

		#endregion

		#region Props

        protected override string ProductName
		{
            get { return "PersistenceFramework"; }
		}

		public override string Skin
		{
			get { return string.Empty; }
		}

        protected override bool EnableSkinChooser
        {
            get
            {
                return false;
            }
        }

		#endregion

		#region Methods

        public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection items = new DesignerActionItemCollection();
			
		    // The second argument names OpenWizardCommand, which the designer action service finds
		    // and calls by reflection, so renaming that method breaks this entry.
		    items.Add(new DesignerActionMethodItem(this, "OpenWizardCommand", "Open PersistenceManager Configuration Panel", "Properties", "Configure Persistence Settings"));

            this.CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
		}

        protected void OpenWizardCommand()
        {
            // Runs the callback inside a designer transaction named OpenWizardEditor; the
            // designer's ShowDesignForm then opens its own inner transaction.
            ControlDesigner.InvokeTransactedChange(
                this.Component,
                new TransactedChangeCallback(OpenWizardCallBack),
                null,
                "OpenWizardEditor"
            );
        }

        private bool OpenWizardCallBack(object context)
        {
            _designer.ShowDesignForm(this.Component as System.Web.UI.Control);
            // Ignores ShowDesignForm's result and returns true, which tells InvokeTransactedChange
            // to commit the outer transaction.
            return true;
        }

        #endregion
    }
}
