/*
 * Provides design-time behaviour for a RadPersistenceManager or RadPersistenceManagerProxy:
 * placeholder HTML on the design surface, a fixed size, a smart-tag list and a designer verb. Both
 * the verb and the smart-tag action lead to ShowDesignForm. It wraps the
 * RadPersistenceManagerWizardForm dialog in a designer transaction and raises component-changing
 * and component-changed notifications around it, so the host records the edit. ShowDesignForm()
 * relies on Initialize having stored whichever of the two component types was given.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Web.UI.Design;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using System.Reflection;

namespace SelleZo.Rad.Web.Design
{
    public class RadPersistenceManagerDesigner : ControlDesigner
    {
        #region Private fields

        private RadPersistenceManager _manager;
        private RadPersistenceManagerProxy _proxy;
        private DesignerVerbCollection _designerVerbs;

        #endregion

        public RadPersistenceManagerDesigner() { }

        #region Public properties

        public override bool AllowResize
        {
            get
            {
                return false;
            }
        }

        #endregion 

        #region Public methods

        public override string GetDesignTimeHtml()
        {
            try
            {
                // Shows the version of the assembly holding this designer; if building the text
                // throws, the exception message is rendered instead.
                return string.Format("</p>Telerik RadPersistenceManager</p>v{0}</p>", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #endregion

        #region Properties

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // Built anew on each read, with this designer's own action list first and the base
                // lists after it.
                DesignerActionListCollection actionLists = new DesignerActionListCollection();

                RadPersistenceManagerActionList actionList = new RadPersistenceManagerActionList(this, this.Component);

                actionLists.Add(actionList);
                actionLists.AddRange(base.ActionLists);

                return actionLists;
            }
        }

        public override DesignerVerbCollection Verbs
        {
            get
            {
                // Created once and cached, so repeated reads return the same collection with its
                // single verb.
                if (_designerVerbs == null)
                {
                    _designerVerbs = new DesignerVerbCollection();
                    _designerVerbs.Add(new DesignerVerb("Open PersistenceManager Configuration Panel",
                        new EventHandler(OnControlsToUpdate)));
                }
                return _designerVerbs;
            }
        }

        #endregion

        #region Methods

        public override void Initialize(IComponent component)
        {
            // Each cast yields null when the component is not of that type; ShowDesignForm()
            // prefers the manager when both are set and does nothing when neither is.
            _manager = component as RadPersistenceManager;
            _proxy = component as RadPersistenceManagerProxy;
            base.Initialize(component);
        }

        internal void OnControlsToUpdate(object sender, EventArgs e)
        {
            ShowDesignForm();
        }

        internal void ShowDesignForm()
        {
            if (_manager != null)
            {
                ShowDesignForm(_manager);
            }
            else if (_proxy != null)
            {
                ShowDesignForm(_proxy);
            }
        }

        internal bool ShowDesignForm(System.Web.UI.Control manager)
        {
            IServiceProvider serviceProvider = manager.Site;
            IComponentChangeService changeService = null;
            DesignerTransaction transaction = null;

            // Without a Site there is no host to ask, so no dialog opens and false is returned.
            if (serviceProvider != null)
            {
                // Disposing the transaction without a Commit call, as on the early return below,
                // cancels it in the host.
                using (transaction = ((IDesignerHost)serviceProvider.
                    GetService(typeof(IDesignerHost))).
                    CreateTransaction("ControlsToUpdateDesigner"))
                {
                    changeService = (IComponentChangeService)serviceProvider.GetService
                        (typeof(IComponentChangeService));
                    if (changeService != null)
                    {
                        try
                        {
                            // Asks the host whether the component may change; a Canceled checkout
                            // returns false before the dialog opens, and any other checkout
                            // failure is rethrown.
                            changeService.OnComponentChanging(manager, null);
                        }
                        catch (CheckoutException checkoutExc)
                        {
                            if (checkoutExc == CheckoutException.Canceled)
                            {
                                return false;
                            }
                            else
                            {
                                throw checkoutExc;
                            }

                        }
                    }
                    // Only warns; the wizard still opens for a manager whose naming container is a
                    // master page.
                    if (manager.NamingContainer is System.Web.UI.MasterPage)
                    {
                        MessageBox.Show
                                (@"Please note that when using RadPersistenceManager designer in MasterPage or WebUserControls context you will not be able to refer controls inside the ContentPlaceHolder(s)/WebUserControl(s).

In this case, you can try one of the following:

1) Add and configure RadPersistenceManagerProxy design-time in the desired ContentPlaceHolder (in case of single ContentPlaceHolder).
2) Add directly PersistenceSettings in RadPersistenceManager declaration for desired control(s) using the control(s) UniqueID
3) Use PersistenceSettings.AddSetting() method at the code-behind.

                        ",
                                "RadPersistenceManager information",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                    }
                    // True only when the dialog closes with DialogResult.Yes; any other result
                    // gives false, though the change notice and commit below still run.
                    bool OK = new RadPersistenceManagerWizardForm("persistenceSettingsTab", this).ShowDialog() == DialogResult.Yes;
                    // The commit and the dialog's result depend on the change service; when it is
                    // missing, the using block ends with the transaction uncommitted and false is
                    // returned.
                    if (changeService != null)
                    {
                        // Reports the argument, so the changed event names the edited manager
                        // or proxy.
                        changeService.OnComponentChanged(manager, null, null, null);
                        transaction.Commit();
                        return OK;
                    }
                }
            }

            return false;
        }

        #endregion

        protected override string GetEmptyDesignTimeHtml()
        {
            // Used when the control renders nothing; shows the assembly version inside a
            // placeholder box.
            return CreatePlaceHolderDesignTimeHtml(string.Format("Telerik RadPersistenceManager> v{0}", Assembly.GetExecutingAssembly().GetName().Version.ToString()));
        }

        protected override string GetErrorDesignTimeHtml(Exception e)
        {
            // Ignores the exception and shows a fixed message in a placeholder.
            return CreatePlaceHolderDesignTimeHtml("There was an error rendering the control.<br>Check to make sure all properties are valid.");
        }
    }
}
