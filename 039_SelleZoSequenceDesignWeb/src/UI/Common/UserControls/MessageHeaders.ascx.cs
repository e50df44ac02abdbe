/*
 * Edits a list of message headers in a grid, each header being a name plus a value expression. The
 * list lives in ViewState and the grid is rebound from it on every render. Because of that, the
 * typed text is copied from the grid rows back into the list by SaveListHeaders before any change.
 * Value boxes are read-only and are filled by a modal expression wizard, whose options a host can
 * adjust through LoadExpressionWizardOptions. Adding appends an empty header, and removing deletes
 * by the row index stored on each row's remove button.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Common.UserControls
{
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Design.Web.UI.WebControls;

    public class MessageHeaders : SequenceUserControl {
        protected Design.Web.UI.WebControls.GridView gvHeader;
        protected LinkButton addHeaderButton;

        /// <summary>
        /// Never returns null. When nothing is stored, an empty list is stored first and then read
        /// back.
        /// </summary>
        public List<HeaderProxy> HeaderCollection {
            get {
                if (ViewState.Get<List<HeaderProxy>>("HeaderCollection") == null) {
                    ViewState.Set("HeaderCollection", new List<HeaderProxy>());
                }

                return ViewState.Get<List<HeaderProxy>>("HeaderCollection");
            }
            set { ViewState.Set("HeaderCollection", value); }
        }

        /// <summary>
        /// Stays false until the first PreRender. This keeps OnLoad on the very first request from
        /// reading rows of a grid that was never bound.
        /// </summary>
        protected bool Initialized {
            get { return ViewState.Get<bool>("Initialized"); }
            set { ViewState.Set("Initialized", value); }
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            if (Initialized) {
                // Save input data to memory collection, because
                // when postback doesn't been caused by this grid
                // it loses its data (we don't need data source)
                SaveListHeaders();
            }
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();
            gvHeader.RowDataBound += OnHeaderGridRowDataBound;
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);

            if (!Initialized) {
                Initialized = true;
            }

            // Rebinding on every render re-creates the rows from the list. That is why edits must
            // be saved into the list before it changes.
            gvHeader.DataSource = HeaderCollection;
            gvHeader.DataBind();
        }

        protected void OnHeaderGridRowDataBound(object sender, GridViewRowEventArgs e) {
            if (e.Row.RowType == DataControlRowType.DataRow) {
                HeaderProxy headerCategory = (HeaderProxy)e.Row.DataItem;

                TextBox headerNameTextBox = e.Row.FindControl<TextBox>("headerNameTextBox");
                TextBox headerValueTextBox = e.Row.FindControl<TextBox>("headerValueTextBox");

                Button valueExpressionButton = e.Row.FindControl<Button>("valueExpressionButton");

                ImageButton removeButton = e.Row.FindControl<ImageButton>("removeButton");

                headerNameTextBox.Text = headerCategory.Name;

                // Users do not type the value. The expression wizard writes it into this box
                // through its client ID.
                headerValueTextBox.Attributes.Add("readonly", "readonly");
                // A null value is shown as an empty string.
                headerValueTextBox.Text = (headerCategory.Value ?? (SqExpression)string.Empty).ToString();

                // HeaderProxy does not override Equals, so LastIndexOf matches this exact
                // instance. Rows bind in list order, so the result is the row's position.
                string commandArgument = HeaderCollection.LastIndexOf(headerCategory).ToString();
                removeButton.CommandArgument = commandArgument;

                var options = new WorkflowExpressionWizardOptionsEventArgs();
                if (LoadExpressionWizardOptions != null) {
                    // A host handler may supply base options. The sender passed on is the grid.
                    LoadExpressionWizardOptions(sender, options);
                }

                // Options supplied by the host are changed in place. The settings below always
                // override whatever it set for these fields.
                var wizardOptions = options.WorkflowExpressionWizardOptions ?? new WorkflowExpressionWizardOptions(this, string.Empty);
                wizardOptions.CancelPostBack = true;
                wizardOptions.PageTitle = "Headers Wizard";
                wizardOptions.WizardTitle = "Edit Headers";
                wizardOptions.ExpressionFormat = SqExpressionFormat.String;
                wizardOptions.ValidateOnClose = true;
                wizardOptions.ValidateEmptyExpression = true;
                wizardOptions.ClientValueControl = headerValueTextBox.ClientID;
                wizardOptions.ExpressionType = TypeCode.Object;

                valueExpressionButton.OnClientClick = ScriptManager.GetCurrent(Page).GetShowModalDialogReference(wizardOptions);
            }
        }

        public event EventHandler<WorkflowExpressionWizardOptionsEventArgs> LoadExpressionWizardOptions;

        protected void OnHeaderRowCommand(object sender, GridViewCommandEventArgs e) {
            // Save input data to memory collection, because
            // after post back it loses its data (we don't need data source)
            SaveListHeaders();

            // Remove row
            if (e.CommandName == "Remove") {
                int rowIndex;
                int.TryParse(e.CommandArgument.ToString(), out rowIndex);

                // Remove the row in the proxied collection
                if (HeaderCollection.Count > rowIndex) {
                    // The Count check keeps a stale index past the end of the list from throwing.
                    HeaderCollection.RemoveAt(rowIndex);
                }
            }
        }

        protected void OnAddHeaderClick(object sender, EventArgs e) {
            SaveListHeaders();
            // The new empty row shows up when PreRender rebinds the grid.
            HeaderCollection.Add(new HeaderProxy());
        }

        /// <summary>
        /// Goes through all of the rows in the GridView Adds the information to the HeaderCategory Collection
        /// </summary>
        public void SaveListHeaders() {
            // Pairs grid row i with list item i, so the list must hold at least as many items as
            // the grid has rows. Each value is stored as an object expression built from the box
            // text.
            for (int rowIndex = 0; rowIndex < gvHeader.Rows.Count; rowIndex++) {
                HeaderProxy headerCategory = HeaderCollection[rowIndex];
                GridViewRow gridRow = gvHeader.Rows[rowIndex];

                TextBox headerNameTextBox = gridRow.FindControl<TextBox>("headerNameTextBox");
                TextBox headerValueTextBox = gridRow.FindControl<TextBox>("headerValueTextBox");
                
                headerCategory.Name = headerNameTextBox.Text;
                headerCategory.Value = SqExpression.Object(headerValueTextBox.Text);
            }
        }
    }

    /// <summary>
    /// Object for the DataGrid on the page
    /// </summary>
    [Serializable]
    public class HeaderProxy {
        /// <summary>
        /// Instances are kept in ViewState, hence [Serializable] on the class. Name is copied from
        /// the row's name text box.
        /// </summary>
        public string Name { get; set; }

        public SqExpression Value { get; set; }
    }

    public sealed class WorkflowExpressionWizardOptionsEventArgs : EventArgs {
        /// <summary>
        /// Set by a LoadExpressionWizardOptions handler. When it is left null, a default options
        /// object is created.
        /// </summary>
        public WorkflowExpressionWizardOptions WorkflowExpressionWizardOptions;
    }
}
