/*
 * Runs a wizard dialog that edits the columns of one grid element on the form design surface,
 * picked by the "elementId" query value. The page works on its own copy of the grid: the live grid
 * is persisted to markup and parsed back into a new instance, and that markup is carried across
 * postbacks in view state. On Finish, a write session runs a transacted change in which the
 * columns editor saves into the live grid from the design document. The page then answers with a
 * small script page that hands the designer response to the opener and closes the dialog.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.Design;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Forms.Design.Adapters;
    using SelleZo.Sequence.Forms.Design.Services;
    using SelleZo.Sequence.Forms.Design.Web;
    using SelleZo.Sequence.UXStudio.Controls;
    using SelleZo.Utilities;
    using SelleZo.Sequence.Forms.Web.UI;
    using SelleZo.Sequence.Forms.Design;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using SelleZo.Sequence.Design.Web.UI;

    public partial class GridWizard : DesignSurfacePage, IGridWizardPage
    {
        #region Fields

        protected SelleZo.Sequence.Design.Web.UI.WebControls.ValidationSummary PageValidationSummary;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardForm WizardForm;
        protected SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage WizardTemplatedPage;
        /// <summary>
        /// Detached copy of the grid, separate from the instance in the design document. It is
        /// filled by LoadViewState on postbacks, or on first use by the Grid getter.
        /// </summary>
        private Grid grid;

        #endregion

        public GridWizard()
        {
        }

        #region Properties

        public override WebDesignerWindowType WindowType
        {
            get
            {
                return WebDesignerWindowType.WizardWindow;
            }
        }

        /// <summary>
        /// Used by GetComponent to find the element designer, and sent back as the selected element
        /// in the Finish response.
        /// </summary>
        protected string ElementId
        {
            get
            {
                return this.Request.QueryString["elementId"];
            }
        }
        #endregion

        #region Public Methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Appends to the header class after the base pre-render, so a header class of
        /// "wizardHeader" is rendered as "wizardHeader withTabs".
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WizardItemStyle style = this.WizardForm.HeaderStyle;
            style.CssClass = style.CssClass + " withTabs";
        }

        /// <summary>
        /// Expects the two-slot array built by SaveViewState: slot 0 is the base state and slot 1
        /// is the grid markup. A null slot is skipped. If no markup was saved, the grid field stays
        /// null and the Grid getter rebuilds it from the session.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] state = (object[])savedState;
                if (state[0] != null)
                {
                    base.LoadViewState(state[0]);
                }

                if (state[1] != null)
                {
                    string gridInfo = (string)state[1];
                    this.grid = this.LoadGridFromMarkUp(gridInfo);
                }
            }
        }

        protected override object SaveViewState()
        {
            // Reading Grid forces the lazy load, so the first request persists the live grid and
            // later postbacks re-persist the detached copy.
            string gridMarkup = this.GetGridMarkUp(this.Grid);
            return new object[] { base.SaveViewState(), gridMarkup };
        }

        protected void btnFinish_Click(object sender, EventArgs e)
        {
            if (this.IsValid)
            {
                // The write session must stay open through the transacted change and while the
                // response is built, because ETag and pending-change state are read from it.
                using (FormDesignSession session = this.CreateWriteSession())
                {
                    FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                    using (var scope = new FormDocumentDesignerActionScope(session))
                    {
                        // Passes the live grid from the write session, not the detached copy;
                        // SaveGridCallback receives the same session as its context and fetches
                        // the grid again from it.
                        ControlDesigner.InvokeTransactedChange(this.GetComponent(session) as Grid, this.SaveGridCallback, session, "SaveWizardEditor");
                        // Copies what the scope collected during the transacted change into the
                        // response before the remaining fields are set.
                        scope.Populate(response);
                    }

                    response.SelectedElementId = this.ElementId;
                    response.ETag = session.DocumentETag;
                    response.HasPendingChanges = session.HasPendingChanges;
                    response.ActionName = "OpenWizardCommand";
                    this.WriteResponse(response, this.Grid.ID);
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Transacted-change callback. It expects the active wizard page to hold a GridEditor with
        /// ID "gridEditor" that contains "columnsEditor", and lets that editor write its columns
        /// into the session's grid. Returning true reports the change as completed.
        /// </summary>
        private bool SaveGridCallback(object context)
        {
            GridColumnsEditor columnsEditor = (GridColumnsEditor)this.WizardForm.ActivePage.FindControl<GridEditor>("gridEditor").FindControl("columnsEditor");
            FormDesignSession session = (FormDesignSession)context;
            Grid grid = this.GetComponent(session) as Grid;
            columnsEditor.Save(session, grid);
            return true;
        }

        /// <summary>
        /// Emits a bare HTML page whose script sets window.returnValue to a one-element array
        /// holding the response JSON, then calls top.closeDialog. Response.End stops the rest of
        /// the page lifecycle, and the enclosing using blocks still dispose the session as it
        /// unwinds.
        /// </summary>
        private void WriteResponse(FormDocumentDesignerActionResponse response, string gridId)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            Response.Write("[" + response.ToJSonString() + "];");
            Response.Write("\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        private ISite GetSite(FormDesignSession session)
        {
            return this.GetComponent(session).Site;
        }

        /// <summary>
        /// Walks designer host, then root component, then the FormDocumentDesigner, then the
        /// element designer for ElementId, and finally the underlying control. It returns null when
        /// the host, the root or a ControlDesignerAdapter is missing. The last cast throws if the
        /// adapter is not an HtmlControlDesignerAdapter.
        /// </summary>
        private IComponent GetComponent(FormDesignSession session)
        {
            IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
            if (host == null)
            {
                return null;
            }

            if (host.RootComponent == null)
            {
                return null;
            }

            var elementDesigner = ((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
            if (elementDesigner == null)
            {
                return null;
            }

            return ((HtmlControlDesignerAdapter)elementDesigner).Control;
        }

        /// <summary>
        /// Opens its own read session only to get the designer host that the persister needs; the
        /// markup is returned after that session is disposed.
        /// </summary>
        private string GetGridMarkUp(Grid grid)
        {
            string gridMarkup = null;

            using (var session = this.CreateReadSession())
            {
                var host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
                gridMarkup = ControlPersister.PersistControl(grid, host);
            }

            return gridMarkup;
        }

        /// <summary>
        /// Null or empty markup yields null. The reference manager's register directives are placed
        /// in front of the markup so its tag prefixes resolve while parsing. The "as" cast also
        /// gives null if the parsed control is not a Grid.
        /// </summary>
        private Grid LoadGridFromMarkUp(string gridMarkup)
        {
            Grid newGrid = null;

            if (!String.IsNullOrEmpty(gridMarkup))
            {
                using (var session = this.CreateReadSession())
                {
                    IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
                    var referenceManager = (ReferenceManager)session.GetService(typeof(WebFormsReferenceManager));
                    StringBuilder sb = new StringBuilder();
                    sb.Append(referenceManager.GetRegisterDirectivesHtml());
                    sb.Append(gridMarkup);
                    newGrid = DesignTimeTemplateParser.ParseControl(new DesignTimeParseData(host, sb.ToString())) as Grid;
                }
            }

            return newGrid;
        }
        #endregion

        #region IGridWizardPage Members

        /// <summary>
        /// Lazily builds the detached copy through a persist-and-parse round trip of the live grid.
        /// The copy stays apart from the document's grid; only SaveGridCallback writes into the
        /// live one.
        /// </summary>
        public Grid Grid
        {
            get
            {
                if (this.grid == null)
                {
                    using (var session = this.CreateReadSession())
                    {
                        var g = this.GetComponent(session) as Grid;
                        string gridMarkup = this.GetGridMarkUp(g);
                        this.grid = this.LoadGridFromMarkUp(gridMarkup);
                    }
                }

                return this.grid;
            }
        }

        public DesignSurfacePage DesignSurfacePage
        {
            get
            {
                return this;
            }
        }
        #endregion
    }
}
