/*
 * Runs a wizard dialog that edits the items of a standard ListControl element. On the first
 * request it reads the items from the element's ListControlDesignerEx, turns each ListItem into an
 * OptionItem, and seeds the ItemsGrid with them. On Finish, only when the page validates, a write
 * session runs a transacted change that clears the ListControl's items and re-adds one ListItem
 * per grid row. The designer response is then returned to the opener by a script page that closes
 * the dialog.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.List
{
    using System;
    using System.Linq;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Forms.Design;
    using SelleZo.Sequence.Forms.Design.Web;
    using SelleZo.Utilities;
    using System.Web.UI.WebControls;
    using System.Web.UI.Design.WebControls;
    using SelleZo.Sequence.Forms.Design.Adapters;
    using System.ComponentModel.Design;
    using System.Web.UI.Design;

    public class EditItemsWizard : FormElementDesignSurfacePage
    {
        #region Fields

        /// <summary>
        /// Cached designer of the edited element, set by EnsureDesigner. It stays null if the
        /// element has no ControlDesignerAdapter or its designer is not a ListControlDesignerEx.
        /// </summary>
        private ListControlDesignerEx designer;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm ChoicesWizard;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage ItemsPage;

        #endregion
        #region Properties

        public override WebDesignerWindowType WindowType
        {
            get
            {
                return WebDesignerWindowType.WizardWindow;
            }
        }
        #endregion

        #region Event Handlers

        protected void FinishButton_Click(object sender, EventArgs e)
        {
            // Nothing is written to the document unless every validator on the page passes; an
            // invalid Finish simply re-renders the wizard.
            if (this.Page.IsValid)
            {
                using (FormDesignSession session = this.CreateElementWriteSession())
                {
                    TransactedChangeCallback callback = new TransactedChangeCallback(this.SaveItems);
                    FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                    using (new FormDocumentDesignerActionScope(session))
                    {
                        var elementDesigner = session.ElementDesigner as ControlDesignerAdapter;
                        // Invokes SaveItems inside a transaction named "SaveItems", using the same
                        // write session as its context.
                        ControlDesigner.InvokeTransactedChange(elementDesigner.Component, callback, session, "SaveItems");
                    }

                    response.SelectedElementId = this.ElementId;
                    response.ETag = session.DocumentETag;
                    response.HasPendingChanges = session.HasPendingChanges;
                    response.ActionName = "OpenWizardCommand";
                    this.WriteResponse(response);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Seeds the grid only on the first request. For example, designer items "A"/"1" and
            // "B"/"2" become two OptionItems in that order, with Selected copied as well.
            if (!this.IsPostBack)
            {
                this.EnsureDesigner();
                var itemsGrid = this.ChoicesWizard.ActivePage.FindControl<ItemsGrid>("ItemsGrid");
                itemsGrid.SetupGrid(this.designer.Items.Cast<ListItem>().Select(i => new OptionItem { Text = i.Text, Value = i.Value, Selected = i.Selected }).ToList());
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs the lookup at most once per page instance, and opens its own read session only for
        /// the lookup. It returns early, leaving the field null, when the element designer is not a
        /// ControlDesignerAdapter.
        /// </summary>
        private void EnsureDesigner()
        {
            if (this.designer == null)
            {
                using (FormDesignSession session = this.CreateElementReadSession())
                {
                    var elementDesigner = session.ElementDesigner as ControlDesignerAdapter;
                    if (elementDesigner == null)
                    {
                        return;
                    }

                    this.designer = ((HtmlControlDesignerAdapter)elementDesigner).ControlDesigner as ListControlDesignerEx;
                }
            }
        }

        /// <summary>
        /// Writes through the live ListControl found from the transaction's session rather than
        /// through the cached designer. Existing items are cleared and the grid rows are added back
        /// in order, so removed rows disappear and duplicates are kept.
        /// </summary>
        private bool SaveItems(object context)
        {
            IDesignerHost host = (IDesignerHost)((FormDesignSession)context).GetService(typeof(IDesignerHost));
            var elementDesigner = ((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
            ListControl control = ((HtmlControlDesignerAdapter)elementDesigner).Control as ListControl;

            var itemsGrid = this.ChoicesWizard.ActivePage.FindControl<ItemsGrid>("ItemsGrid");
            control.Items.Clear();
            foreach (var item in itemsGrid.GetItems())
            {
                control.Items.Add(new ListItem { Text = item.Text, Value = item.Value, Selected = item.Selected });
            }
                    
            return true;
        }

        /// <summary>
        /// Emits the closing script page with the response JSON as window.returnValue; Response.End
        /// stops any further page processing.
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
