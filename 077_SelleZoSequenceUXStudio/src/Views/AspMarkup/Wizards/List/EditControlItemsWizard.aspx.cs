/*
 * Runs a wizard dialog that edits the option items of a ListBox or ComboBox element. On the first
 * request it reads the element's items through an item-container adapter and loads them into the
 * ItemsGrid. On Finish it opens a write session and runs a transacted change in which the grid's
 * items replace the control's items through a new adapter. It then returns the designer response
 * to the opener through a script page that closes the dialog.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design.Adapters;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using ControlItemContainerAdapterFactory = SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List.ControlItemContainerAdapterFactory;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List
{
    public class EditControlItemsWizard : FormElementDesignSurfacePage
    {
        #region Fields

        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm ChoicesWizard;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ItemsPage;

        #endregion

        #region Properties
        
        public override SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType
        {
            get
            {
                return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Builds the response from the write session after the transaction, so the ETag and
        /// pending-change state it carries reflect the saved items.
        /// </summary>
        protected void FinishButton_Click(object sender, EventArgs e)
        {
            using (FormDesignSession session = this.CreateElementWriteSession())
            {
                TransactedChangeCallback callback = new TransactedChangeCallback(this.SaveItems);
                FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                using (new FormDocumentDesignerActionScope(session))
                {
                    var elementDesigner = session.ElementDesigner as ControlDesignerAdapter;
                    // The transaction is named "SaveItems" and calls SaveItems with this session
                    // as its context.
                    ControlDesigner.InvokeTransactedChange(elementDesigner.Component, callback, session, "SaveItems");
                }

                response.SelectedElementId = this.ElementId;
                response.ETag = session.DocumentETag;
                response.HasPendingChanges = session.HasPendingChanges;
                response.ActionName = "OpenWizardCommand";
                this.WriteResponse(response);
            }
        }

        /// <summary>
        /// Seeds the grid only on the first request; postbacks are not reseeded, so this does not
        /// overwrite what the posted grid holds.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.IsPostBack)
            {
                using (FormDesignSession session = this.CreateElementReadSession())
                {
                    var elementDesigner = session.ElementDesigner as WebControlDesignerAdapter;
                    // An element without a WebControlDesignerAdapter leaves the grid empty rather
                    // than failing.
                    if (elementDesigner == null)
                    {
                        return;
                    }
                    ItemsGrid grid = this.ChoicesWizard.ActivePage.FindControl<ItemsGrid>("ItemsGrid");
                    List<OptionItem> items = ControlItemContainerAdapterFactory.CreateAdapter(elementDesigner.Component).GetItems();
                    grid.SetupGrid(items);
                }
            }
        }

        /// <summary>
        /// Finds the element designer again through the session passed in as the transaction
        /// context, builds a fresh adapter for its component, and replaces every item with the
        /// grid's current rows. Returning true reports success to the transaction.
        /// </summary>
        private bool SaveItems(object context)
        {
            IDesignerHost host = (IDesignerHost)((FormDesignSession)context).GetService(typeof(IDesignerHost));
            var elementDesigner = ((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
            ControlItemContainerAdapter adapter = ControlItemContainerAdapterFactory.CreateAdapter(elementDesigner.Component);

            var grid = this.ChoicesWizard.ActivePage.FindControl<ItemsGrid>("ItemsGrid");
            adapter.SetItems(grid.GetItems());

            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Writes a script page that sets window.returnValue to a one-element array with the
        /// response JSON and closes the dialog. Response.End then ends the request, and the
        /// session's using block disposes it while unwinding.
        /// </summary>
        private void WriteResponse(FormDocumentDesignerActionResponse response)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            Response.Write("[" + response.ToJSonString() + "];");
            Response.Write("\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
        #endregion
    }
}
