/*
 * Dialog page of the grid wizard, which edits a working copy of a grid taken from the form
 * designer. The Grid property builds that copy by persisting the designer's grid to markup and
 * parsing it back. Between postbacks the copy travels as markup in view state. Finish runs a
 * transacted change whose callback has the columns editor copy its columns onto the designer's
 * grid. It then writes a script page that returns the action result to the opener and closes the
 * dialog.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.v8
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Web;
    using System.Web.UI.Design;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Forms.Design;
    using SelleZo.Sequence.Forms.Design.Services;
    using SelleZo.Sequence.Forms.Design.Utility;
    using SelleZo.Sequence.Forms.Design.Web;
    using SelleZo.Sequence.Forms.Web.UI.Controls;
    using System.Web.UI;
    
    public partial class GridWizard : DesignSurfacePage, IGridWizardPage
    {
        protected ValidationSummary PageValidationSummary;

        protected WizardForm WizardForm;
        protected WizardTemplatedPage WizardTemplatedPage;
        /// <summary>
        /// Working copy of the grid; null until the Grid property or LoadViewState builds it.
        /// </summary>
        private Grid grid;

        public GridWizard() { }

        public override WebDesignerWindowType WindowType
        {
            get { return WebDesignerWindowType.Browser; }
        }

        protected string ElementId
        {
            get
            {
                return Request.QueryString["elementId"];
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }

        /// <summary>
        /// Appends the withTabs class to the wizard header's CSS class.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var headerStyle = this.WizardForm.HeaderStyle;
            headerStyle.CssClass = headerStyle.CssClass + " withTabs";
        }

        /// <summary>
        /// Reverses SaveViewState: element 0 is the base view state and element 1 is the grid
        /// markup. The markup is parsed into a new working grid, so edits from earlier postbacks
        /// are kept.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
                object[] states = (object[])savedState;
                if (states[0] != null)
                {
                    base.LoadViewState(states[0]);
                }
                if (states[1] != null)
                {
                    var gridMarkup = (string)states[1];
                    this.grid = LoadGridFromMarkUp(gridMarkup);
                }
            }
        }

        /// <summary>
        /// Stores the working grid as markup next to the base state. Reading Grid here builds the
        /// copy from the designer if it does not exist yet.
        /// </summary>
        protected override object SaveViewState()
        {

            var gridMarkup = GetGridMarkUp(this.Grid);

            return new object[]
            {
                base.SaveViewState(),
                gridMarkup
            };
        }

        /// <summary>
        /// Runs only when validation passes. It opens a write session and applies the save as one
        /// transacted change named SaveWizardEditor, inside an action scope that fills the
        /// response. Then it adds the element id, the document ETag and the pending-changes flag
        /// before writing the response.
        /// </summary>
        protected void btnFinish_Click(object sender, EventArgs e)
        {
            if (Page.IsValid)
            {
                using (FormDesignSession session = CreateWriteSession())
                {
                    FormDocumentDesignerActionResponse response = new FormDocumentDesignerActionResponse();
                    using (FormDocumentDesignerActionScope scope = new FormDocumentDesignerActionScope(session))
                    {
                        ControlDesigner.InvokeTransactedChange(GetComponent(session) as Grid, SaveGridCallback, session, "SaveWizardEditor");
                        scope.Populate(response);
                    }
                    response.SelectedElementId = this.ElementId;
                    response.ETag = session.DocumentETag;
                    response.HasPendingChanges = session.HasPendingChanges;
                    response.ActionName = "OpenWizardCommand";
                    WriteResponse(response, this.Grid.ID);
                }
            }
        }

        /// <summary>
        /// Called by the transacted change with the session as context. It finds the columns editor
        /// through the active wizard page's gridEditor control, hands it the designer's grid, and
        /// always returns true.
        /// </summary>
        private bool SaveGridCallback(object context)
        {
            GridColumnsEditor columnsEditor = (GridColumnsEditor)WizardForm.ActivePage
                .FindControl<GridEditor>("gridEditor")
                .FindControl("columnsEditor");

            FormDesignSession session = (FormDesignSession)context;
            Grid gridComponent = GetComponent(session) as Grid;
            columnsEditor.Save(session, gridComponent);

            return true;
        }

        /// <summary>
        /// Ends the request with a small page whose script sets window.returnValue to a one-element
        /// array holding the response JSON and then calls top.closeDialog. Response.End stops
        /// further page processing.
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
        /// Finds the edited control by asking the root FormDocumentDesigner for the element
        /// designer with ElementId. Returns null when the host, root component or adapter is
        /// missing.
        /// </summary>
        private IComponent GetComponent(FormDesignSession session)
        {
            IDesignerHost designerHost = (IDesignerHost)session.GetService(typeof(IDesignerHost));
            if (designerHost == null)
            {
                return null;
            }
            if (designerHost.RootComponent == null)
            {
                return null;
            }
            ControlDesignerAdapter controlDesignerAdapter = ((FormDocumentDesigner)designerHost.GetDesigner(designerHost.RootComponent)).GetElementDesigner(this.ElementId) as ControlDesignerAdapter;
            if (controlDesignerAdapter == null)
            {
                return null;
            }
            return controlDesignerAdapter.Control;
        }
        #region Typed Grid Loading

        /// <summary>
        /// Serializes a grid to markup using the designer host of a read session.
        /// </summary>
        private string GetGridMarkUp(Grid grid)
        {
            string markup = null;
            using (var session = this.CreateReadSession())
            {
                var designerHost = session.GetService<IDesignerHost>();
                markup = ControlPersister.PersistControl(grid, designerHost);
            }

            return markup;
        }

        /// <summary>
        /// Parses markup back into a Grid, with the reference manager's register directives placed
        /// first so the tag prefixes in the markup resolve. Returns null for null or empty markup,
        /// or when the parsed control is not a Grid.
        /// </summary>
        private Grid LoadGridFromMarkUp(string gridMarkup)
        {
            Grid grid = null;

            if (!string.IsNullOrEmpty(gridMarkup))
            {

                using (var session = this.CreateReadSession())
                {
                    var designerHost = session.GetService<IDesignerHost>();
                    var referenceManager = (ReferenceManager)session.GetService(typeof(WebFormsReferenceManager));
                    string directives = referenceManager.GetRegisterDirectivesHtml();

                    var text = directives + gridMarkup;
                    grid = DesignTimeTemplateParser.ParseControl(new DesignTimeParseData(designerHost, text)) as Grid;
                }
            }

            return grid;
        }

        #endregion

        /// <summary>
        /// Built lazily from the designer's grid when view state did not restore it. Persisting and
        /// then reparsing yields a separately parsed object, so edits in the wizard do not touch
        /// the document's grid until Finish.
        /// </summary>
        public Grid Grid
        {
            get
            {
                if (this.grid == null)
                {
                    using (FormDesignSession session = this.CreateReadSession())
                    {
                        var gridAdapter = GetComponent(session) as Grid;
                        string gridMarkup = this.GetGridMarkUp(gridAdapter);
                        this.grid = this.LoadGridFromMarkUp(gridMarkup);
                    }
                }

                return this.grid;
            }
        }

        /// <summary>
        /// Exposes this page through the IGridWizardPage interface.
        /// </summary>
        public DesignSurfacePage DesignSurfacePage
        {
            get
            {
                return this;
            }
        }
    }
}
