/*
 * Lists the if-else activities of one workflow in a grid, and each row has an edit button that
 * opens a rule editor window for that activity. The WorkflowId query value picks the workflow. The
 * workflow is loaded at most once per request and cached in a field. Each activity's id, name and
 * description are copied into view state on first use, so postbacks rebind the grid from that copy
 * instead of re-reading the workflow. CreateChildControls attaches the grid events, NeedDataSource
 * hands the grid the copy, and ItemDataBound fills each row's labels and button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Activities.IfElse;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Studio.Administration;
using Label = System.Web.UI.WebControls.Label; // the page's own web controls

public class BreEditor : AdministrationSecuredPage
{
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected WizardForm WizardForm;
    protected WizardTemplatedPage BreEditorPage;

    #region Properties


    protected Guid WorkflowId
    {
        get
        {
            // The parse result is ignored. When the value is missing or malformed, workflowId
            // holds whatever TryParse leaves in it.
            GuidUtil.TryParse(Request.QueryString["WorkflowId"], out var workflowId);
            return workflowId;
        }
    }


    private Workflow workflow;

    protected Workflow Workflow
    {
        get
        {
            // Cached per page instance. While the lookup leaves the field null, every access asks
            // the definition service again.
            if (workflow == null)
            {
                Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflow(WorkflowId, out workflow);
            }

            return workflow;
        }
    }

    private IEnumerable<IfElseActictyData> BREData
    {
        get
        {
            // Fills view state on the first read, so the getter does not read the key before it
            // has been set.
            EnsureLoadData();
            return ViewState.Get<IEnumerable<IfElseActictyData>>("BREData");
        }
    }

    /// <summary>
    /// Marked serializable because instances are kept in view state across postbacks.
    /// </summary>
    [Serializable]
    private class IfElseActictyData
    {
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        public IfElseActictyData(Guid id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }
    }

    private Grid BreEditorGrid
    {
        get
        {
            return BreEditorPage.FindControl<Grid>("breGrid");
        }
    }

    #endregion

    #region Protected Members

    protected override bool IsAccessAllowed()
    {
        // Access requires View design-time permission on the workflow named in the query string.
        return HasDesignTimePermissions(Workflow, WorkflowDesignTimeAuthorizedActions.View);
    }

    protected override void CreateChildControls()
    {
        base.CreateChildControls();

        // Attached on every request, because event handler wiring is not kept across postbacks.
        BreEditorGrid.ItemDataBound += OnBreGridItemDataBound;
        BreEditorGrid.NeedDataSource += OnBreGridNeedDataSource;
    }

    protected void OnBreGridNeedDataSource(object sender, GridNeedDataSourceEventArgs e)
    {
        BreEditorGrid.DataSource = BREData;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        foreach (GridColumn c in BreEditorGrid.MasterTableView.Columns)
        {
            // Each header text doubles as a resource key. When RsText has no such entry, the
            // header keeps the text from the markup.
            c.HeaderText = RsText.ResourceManager.GetString(c.HeaderText) ?? c.HeaderText;
        }
    }

    protected void OnBreGridItemDataBound(object sender, GridItemEventArgs e)
    {
        // Header, footer and other non-data rows carry no IfElseActictyData, so only plain and
        // alternating rows are filled.
        if (e.Item.ItemType != GridItemType.AlternatingItem && e.Item.ItemType != GridItemType.Item)
        {
            return;
        }

        var ie = e.Item.DataItem as IfElseActictyData;
        var nameLabel = e.Item.FindControl<Label>("nameLabel");
        var descriptionLabel = e.Item.FindControl<Label>("descriptionLabel");
        var editButton = e.Item.FindControl<ImageButton>("editButton");

        nameLabel.Text = AntiXss.HtmlEncode(ie.Name);
        descriptionLabel.Text = AntiXss.HtmlEncode(ie.Description ?? string.Empty);
        // The full activity is looked up by its stored id on the current workflow, so the window
        // options describe the live activity and not the view state copy.
        var options = new IfElseActivityBreEditorOpenWindowOptions(this.Workflow.GetActivity(ie.Id), e.Item)
        { CancelPostBack = true };
        editButton.OnClientClick = Page.ClientScript.GetOpenWindowReference(options);
        editButton.ToolTip = RsButtons.Edit;
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
    }

    private void EnsureLoadData()
    {
        if (ViewState["BREData"] == null)
        {
            // Keeps only the IfElseActivity items and stores them as a List in view state. An
            // empty list is still non-null, so a workflow with no such activities is not
            // re-scanned.
            ViewState["BREData"] = Workflow.Activities
                .OfType<IfElseActivity>()
                .Select(ie => new IfElseActictyData(ie.Id, ie.Name, ie.Description))
                .ToList();
        }
    }

    #endregion
}
