/*
 * Designer for RadContextMenu that builds on the RadMenu designer and adds target editing. Both
 * the smart-tag command (through BuildTargets) and ContextMenuTargetComponentEditor reach the
 * static InvokeTargetCollectionEditor. That method runs ContextMenuTargetEditorForm inside a
 * designer transaction. It reports the component as changing before the dialog opens and as
 * changed after it is accepted.
 */
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Provides design time support for the RadContextMenu class.
    /// </summary>
    public class RadContextMenuDesigner
        : RadMenuDesigner
    {
        /// <summary>
        /// A cached cast of Component, made on first access.
        /// </summary>
        private RadContextMenu _contextMenu;

        /// <summary>
        /// Gets the target RadContextMenu for the designer.
        /// </summary>
        public RadContextMenu ContextMenu
        {
            get
            {
                if (_contextMenu == null)
                {
                    _contextMenu = (RadContextMenu)Component;
                }
                return _contextMenu;
            }
        }
        /// <summary>
        /// Gets the list of menu items created for the component.
        /// </summary>
        protected override ControlItemContainerActionList ActionList
        {
            // A new action list is created on each read.
            get { return new RadContextMenuDesignerActionList(this, ContextMenu); }
        }

        internal override string ControlItemContainerTitle
        {
            get { return "RadContextMenu"; }
        }

        internal void BuildTargets()
        {
            InvokeTargetCollectionEditor(ContextMenu);
        }

        /// <summary>
        /// Returns true only when the dialog is accepted and the transaction is committed. It
        /// returns false when no site is available, when the checkout is cancelled, or when the
        /// dialog is closed any other way.
        /// </summary>
        internal static bool InvokeTargetCollectionEditor(RadContextMenu contextMenu)
        {
            ISite secureSite = contextMenu.Site;
            // When the menu itself is not sited, its parent's site is used instead.
            if (secureSite == null && contextMenu.Parent != null)
            {
                secureSite = contextMenu.Parent.Site;
            }

            if (secureSite == null)
                return false; // abort if no site to use for ComponentChangeService

            // The designer host and the change service both come from the same site that was
            // chosen above.
            using (DesignerTransaction transaction = ((IDesignerHost)secureSite.GetService(typeof(IDesignerHost))).CreateTransaction("TargetCollectionEditor"))
            {
                IComponentChangeService component = (IComponentChangeService)secureSite.GetService(typeof(IComponentChangeService));
                if (component != null)
                {
                    try
                    {
                        component.OnComponentChanging(contextMenu, null);
                    }
                    catch (CheckoutException exception)
                    {
                        // A cancelled checkout ends quietly with false. Any other checkout failure
                        // is rethrown.
                        if (exception != CheckoutException.Canceled)
                        {
                            throw exception;
                        }
                        return false;
                    }
                }

                ContextMenuTargetEditorForm dlg = new ContextMenuTargetEditorForm(contextMenu);
                // Any result other than OK cancels the transaction. By then the dialog has already
                // written its changes directly into the collection.
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    transaction.Cancel();
                    return false;
                }
                if (component != null)
                {
                    // Passing null for the member and values reports a change to the component as
                    // a whole.
                    component.OnComponentChanged(contextMenu, null, null, null);
                }
                transaction.Commit();
            }

            return true;
        }
    }
}
