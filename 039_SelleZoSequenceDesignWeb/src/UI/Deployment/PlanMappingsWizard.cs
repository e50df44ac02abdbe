/*
 * Shows and edits the mapping from source groups to target groups for one mapping of a solution
 * import. DataSource asks the deployment service for the mappings of Definition, picks the one at
 * MappingIndex and caches it in ViewState. DataBind hands that cache to the grid.
 * mappingsGrid_ItemDataBound fills each row and wires a selector dialog whose callback calls the
 * ChangeTargetMember script from OnPreRender, writing the choice into the row's hidden fields.
 * Save copies those fields back into the cached mappings for the current page, and a page change
 * saves before rebinding. Definition must be set before the first DataSource read in a request
 * that has no cached data.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Deployment.Mappings;
using SelleZo.Sequence.Deployment.Solutions;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class PlanMappingsWizard : SequenceUserControl
    {
        /// <summary>
        /// Held only for this request and not kept in ViewState, so it matters only while
        /// DataSource has nothing cached.
        /// </summary>
        private SolutionImportDefinition definition = null;

        protected RadGrid mappingsGrid;
        
        public SolutionImportDefinition Definition
        {
            get { return this.definition; }
            set { this.definition = value; }
        }

        [Description("Choose the mapping to display")]
        [Category("Misc")]
        [DefaultValue(0)]
        public int MappingIndex
        {
            get
            {
                // An unset index is stored as 0, so the first mapping collection is used by
                // default.
                if (this.ViewState["MappingIndex"] == null)
                    this.ViewState["MappingIndex"] = 0;

                return (int)this.ViewState["MappingIndex"];
            }
            set
            {
                this.ViewState["MappingIndex"] = value;
            }
        }

        public int ParentGroupId
        {
            get
            {
                // An unset value is stored as 8. It is passed to the selector dialog as its
                // parentGroupId query value.
                if (this.ViewState["ParentGroupId"] == null)
                    this.ViewState["ParentGroupId"] = 8;

                return (int)this.ViewState["ParentGroupId"];
            }
            set
            {
                this.ViewState["ParentGroupId"] = value;
            }
        }

        public string ParentGroupPath
        {
            get
            {
                // The default is an empty string, and every string starts with an empty string, so
                // with no value set every existing target is kept during binding.
                if (this.ViewState["ParentGroupPath"] == null)
                    this.ViewState["ParentGroupPath"] = String.Empty;

                return (string)this.ViewState["ParentGroupPath"];
            }
            set
            {
                this.ViewState["ParentGroupPath"] = value;
            }
        }

        public string EmptyTargetErrorMessage
        {
            get
            {
                // Returns null when never set; there is no default text.
                return (string)this.ViewState["EmptyTargetErrorMessage"];
            }
            set
            {
                this.ViewState["EmptyTargetErrorMessage"] = value;
            }
        }

        public string EmptyTargetClientErrorMessage
        {
            get
            {
                // Falls back to the server message when no client text was set or it is empty.
                if (String.IsNullOrEmpty((string)this.ViewState["EmptyTargetClientErrorMessage"]))
                    return EmptyTargetErrorMessage;
                else
                    return (string)this.ViewState["EmptyTargetClientErrorMessage"];
            }
            set
            {
                this.ViewState["EmptyTargetClientErrorMessage"] = value;
            }
        }

        public MemberMappingCollection DataSource
        {
            get
            {
                // Reads the service only when a definition exists and nothing is cached yet. If
                // the returned array has MappingIndex or fewer entries, nothing is cached and null
                // is returned; for example, 2 collections with MappingIndex 2 give null.
                if (this.definition != null && this.ViewState["DataSource"] == null)
                {
                    MemberMappingCollection[] collections = GetService<ISolutionDeploymentService>().GetMappings(Definition);
                    
                    if (collections != null && collections.Length > MappingIndex)
                    {
                        if (collections[MappingIndex] == null)
                        {
                            // A missing slot becomes an empty collection, so the grid binds with
                            // zero rows instead of null.
                            collections[MappingIndex] = new MemberMappingCollection();
                        }

                        this.ViewState["DataSource"] = collections[MappingIndex];
                    }
                }

                return (MemberMappingCollection)this.ViewState["DataSource"];
            }
        }

        public void ResetDataSource()
        {
            // Clearing the cache makes the next DataSource read fetch from the service again,
            // using the current Definition and MappingIndex.
            this.ViewState["DataSource"] = null;
        }

        public override void DataBind()
        {
            base.DataBind();

            // Reading DataSource here may trigger the service fetch, so Definition must already be
            // set when nothing is cached.
            this.mappingsGrid.DataSource = this.DataSource;
            this.mappingsGrid.DataBind();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // ChangeTargetMember takes the dialog's array as [id, display name, path], fills the
            // three hidden fields and shows the path in the panel. The div text/html round trip
            // escapes the path before it is shown. ClientMappingValidate fails if any input on the
            // page whose id ends in txtTargetPath is empty.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "changetargetmember", @"
function ChangeTargetMember(arr, txtTargetId, txtTarget, txtTargetPath, pnlTarget)
{
    if (arr != undefined)
    { 
        $(""#"" + txtTargetId).val(arr[0]);
        $(""#"" + txtTarget).val(arr[1]);
        $(""#"" + txtTargetPath).val(arr[2]);
        $(""#"" + pnlTarget).html($(""<div/>"").text(arr[2]).html());
        $(""#"" + pnlTarget).attr(""title"", arr[2]);        
    }
}

function ClientMappingValidate(source, args)
{
    var txtTargetPaths = $(""input[id$='txtTargetPath']"");
    args.IsValid = true;

    for (var i = 0; i < txtTargetPaths.length; i++)
    {
        var path = $(txtTargetPaths[i]).val();
        
        if (path == null || path == """")
        {
            args.IsValid = false;
            break;
        }
    }        
}", true);
        }

        protected void mappingsGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows are filled; header, footer and other item types are skipped.
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                var memberMapping = (MemberMapping)e.Item.DataItem;
                
                Panel pnlSource = e.Item.FindControl<Panel>("pnlSource");
                Panel pnlTarget = e.Item.FindControl<Panel>("pnlTarget");
                HiddenField txtTargetId = e.Item.FindControl<HiddenField>("txtTargetId");
                HiddenField txtTarget = e.Item.FindControl<HiddenField>("txtTarget");
                HiddenField txtTargetPath = e.Item.FindControl<HiddenField>("txtTargetPath");
                HtmlInputButton btn3Dots = e.Item.FindControl<HtmlInputButton>("btn3Dots");

                GroupInfo sourceMemberInfo = (GroupInfo)memberMapping.SourceMemberInfo;
                
                // Encode mode HTML-encodes the path before it is written into the panel.
                pnlSource.Controls.Add(new Literal() { Mode = LiteralMode.Encode, Text = sourceMemberInfo.Path });
                pnlSource.ToolTip = sourceMemberInfo.Path;

                if (memberMapping.TargetMemberInfo != null)
                {
                    GroupInfo targetMemberInfo = (GroupInfo)memberMapping.TargetMemberInfo;

                    // A target outside ParentGroupPath is cleared on the mapping object itself,
                    // and that object is the cached DataSource entry. For example, with parent
                    // path "/A", a target "/B/x" is removed, and the row shows no target and
                    // leaves its hidden fields empty.
                    if (targetMemberInfo.Path.StartsWith(this.ParentGroupPath))
                    {
                        pnlTarget.Controls.Add(new Literal() { Mode = LiteralMode.Encode, Text = targetMemberInfo.Path });
                        pnlTarget.ToolTip = targetMemberInfo.Path;

                        txtTargetId.Value = targetMemberInfo.Id.ToString();
                        txtTarget.Value = targetMemberInfo.DisplayName;
                        txtTargetPath.Value = targetMemberInfo.Path;
                    }
                    else
                    {
                        memberMapping.TargetMemberInfo = null;
                    }
                }

                var dialogOptions = new ShowModalDialogOptions(this);
                dialogOptions.Width = Unit.Pixel(435);
                dialogOptions.Height = Unit.Pixel(670);
                dialogOptions.Center = true;
                dialogOptions.Scrollable = false;
                dialogOptions.Resizable = false;
                dialogOptions.ShowStatusBar = false;
                
                // The callback embeds this row's client IDs, so a choice in the dialog fills only
                // the row whose button opened it.
                dialogOptions.ClientCallback
                    = "function(arr){ if (arr != undefined){ ChangeTargetMember(arr, "
                    + @"""" + txtTargetId.ClientID + @"""" + ", "
                    + @"""" + txtTarget.ClientID + @"""" + ", "
                    + @"""" + txtTargetPath.ClientID + @"""" + ", "
                    + @"""" + pnlTarget.ClientID + @"""" + "); } return false; }";
                
                dialogOptions.Url = "~/Web/UI/Deployment/ObsMappingTargetSelector.aspx";
                dialogOptions.QueryString["parentGroupId"] = this.ParentGroupId.ToString();

                ScriptManager current = ScriptManager.GetCurrent(Page);
                // The button's click runs the modal dialog script that the page's ScriptManager
                // builds from these options.
                btn3Dots.Attributes["onclick"] = current.GetShowModalDialogReference(dialogOptions);
            }
        }

        protected void mappingsGrid_PageIndexChanged(object sender, GridPageChangedEventArgs e)
        {
            // Save reads the rows of the page now shown, so it must run before CurrentPageIndex
            // changes. DataBind then draws the new page from the updated cache.
            Save();
            this.mappingsGrid.CurrentPageIndex = e.NewPageIndex;
            DataBind();
        }

        public void Save()
        {
            if (this.DataSource != null)
            {
                // The first mapping on the current page is at page times page size; for example,
                // page 2 with a size of 10 skips 20 mappings and pairs the 21st with grid row 0.
                int index = this.mappingsGrid.CurrentPageIndex * this.mappingsGrid.PageSize;
                int rowIndex = 0;

                foreach (MemberMapping mm in this.DataSource.Skip(index))
                {
                    GridDataItem row = this.mappingsGrid.Items[rowIndex];

                    HiddenField txtTarget = row.FindControl<HiddenField>("txtTarget");
                    HiddenField txtTargetId = row.FindControl<HiddenField>("txtTargetId");
                    HiddenField txtTargetPath = row.FindControl<HiddenField>("txtTargetPath");
                    
                    int targetId = 0;
                    string displayName = txtTarget.Value;
                    string path = txtTargetPath.Value;

                    // When the hidden id is empty or not a number, TryParse leaves targetId at 0.
                    int.TryParse(txtTargetId.Value, out targetId);

                    // A 0 id leaves the existing target unchanged, so Save can set a target but
                    // never clears one.
                    if (targetId != 0 && mm.SourceMemberInfo is GroupInfo)
                    {
                        mm.TargetMemberInfo = new GroupInfo(targetId, displayName, path);
                    }

                    rowIndex++;

                    // Stops once every grid row on this page has been read, which also covers a
                    // shorter last page.
                    if (rowIndex >= this.mappingsGrid.Items.Count) return;
                }
            }
        }
    }
}
