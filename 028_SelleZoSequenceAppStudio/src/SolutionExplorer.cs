/*
 * Builds a tree of one workflow: the workflow named by the workflowId query string value is the
 * root node, and its activities, minus start, end and container boundary activities and sorted by
 * name, are its children. CreateChildControls first asks the source control service, when one is
 * registered, for a status per element, and each node maps that status to checked in, checked out
 * by the current user, or locked by another user. Each node renders a clickable icon div that
 * calls the client-side SelectWorkfolowElement function with the node's id and activity type id,
 * plus a source control badge unless the element is checked in.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.AppStudio
{
    public class SolutionExplorer : SequenceUserControl
    {
        /// <summary>
        /// Filled once in CreateChildControls and left null when no source control service is
        /// available; GetSourceControlStatus treats null as every element being checked out to the
        /// current user.
        /// </summary>
        private IDictionary<WorkflowElement, WorkflowElementSourceControlStatus> sourceControlStatuses;
        protected UpdatePanel UpdatePaneTree;
        protected TreeView solutionTreeView;
        protected HtmlGenericControl myMenu;
        protected HtmlTable menuTable;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            ISourceControlService sourceControlService = GetService<ISourceControlService>();

            if (sourceControlService != null)
            {
                sourceControlStatuses = sourceControlService.GetWorkflowElementsStatus(Workflow);
            }

            // Has to run after the statuses are loaded, because each node's status is read from
            // sourceControlStatuses while the tree is built.
            PopulateTree();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            solutionTreeView.ShowExpandCollapse = false;
            this.RegisterControlOnClient(solutionTreeView);
            this.RegisterControlOnClient(menuTable);
            this.RegisterControlOnClient(myMenu);
            this.RegisterControlOnClient(UpdatePaneTree);
        }

        private SourceControlStatus GetSourceControlStatus(WorkflowElement element)
        {
            if (sourceControlStatuses != null)
            {
                WorkflowElementSourceControlStatus status = sourceControlStatuses[element];
                if (status.IsCheckedOut)
                {
                    // Only the current user's own checkout counts as CheckOut; a checkout by
                    // anyone else reads as LockedForCheckOut.
                    if (status.CheckedOutByUserId == SequencePage.CurrentUser.UserId)
                    {
                        return SourceControlStatus.CheckOut;
                    }
                    else
                    {
                        return SourceControlStatus.LockedForCheckOut;
                    }
                }
                else
                {
                    return SourceControlStatus.CheckIn;
                }
            }
            else
            {
                // Without source control nothing is locked, so every element reads as checked out
                // by the current user and gets the checkedOutByCurrent badge.
                return SourceControlStatus.CheckOut;
            }
        }

        /// <summary>
        /// Backed by a byte and starting at 1, so the default value 0 matches no member; the node
        /// constructor sets CheckIn explicitly for that reason.
        /// </summary>
        private enum SourceControlStatus : byte
        {
            CheckIn = 1,
            CheckOut = 2,
            LockedForCheckOut = 3
        }

        private void PopulateTree()
        {
            // The root gets an empty value and type, so clicking it calls
            // SelectWorkfolowElement("","") and its rendered value and Type attributes are empty.
            SoulutionTreeNode RootNode = CreateNode(Workflow.Name, string.Empty, string.Empty, string.Format("{0}WF.png", ImagesPath));
            RootNode.Selected = true;
            RootNode.SourceControlStatus = GetSourceControlStatus(Workflow);

            solutionTreeView.Nodes.Add(RootNode);
            foreach (Activity act in (from act in Workflow.Activities
                                      where !(act is StartEventActivity)
                                          && !(act is EndEventActivity)
                                          && !(act is StartContainerActivity)
                                          && !(act is EndContainerActivity)
                                      orderby act.Name
                                      select act))
            {
                // All activities share Act.png whatever their kind; the kind travels separately as
                // the type id in the node's Type.
                string iconPath = string.Format("{0}{1}.png", ImagesPath, "Act");
                SoulutionTreeNode ActNode = CreateNode(act.Name, act.Id.ToString(), WfUtil.GetActivityTypeId(act).ToString(), iconPath);
                ActNode.SourceControlStatus = GetSourceControlStatus(act);
                RootNode.ChildNodes.Add(ActNode);
            }
            // With no activities left after the filter, a blank plain TreeNode keeps the root from
            // being childless; being a plain TreeNode, it renders without the icon div or badge.
            if (RootNode.ChildNodes.Count == 0)
            {
                RootNode.ChildNodes.Add(new TreeNode());
            }
        }

        private SoulutionTreeNode CreateNode(string text, string value, string type, string imageUrl)
        {
            SoulutionTreeNode newNode = new SoulutionTreeNode(this);
            newNode.Text = HttpUtility.HtmlEncode(text);
            newNode.Type = type;
            newNode.Value = value;
            newNode.SelectAction = TreeNodeSelectAction.Select;
            newNode.ImageUrl = imageUrl;
            newNode.PopulateOnDemand = false;
            // For an activity this gives SelectWorkfolowElement("<activity id>","<type id>");
            // RenderPreText reuses the same string as the icon div's onclick handler.
            newNode.NavigateUrl = "javascript:SelectWorkfolowElement(\"" + newNode.Value + "\",\"" + newNode.Type + "\");";
            newNode.Target = "_self";

            return newNode;
        }

        protected virtual Workflow Workflow
        {
            get
            {
                // Each read parses the query string and asks the definition service again, and
                // PopulateTree reads this property several times; a missing or malformed
                // workflowId makes the Guid constructor throw.
                Guid workflowId = new Guid((Request.QueryString["workflowId"]));
                return base.GetService<IWorkflowDefinitionService>().GetWorkflow(workflowId);
            }
        }

        protected virtual string ImagesPath
        {
            get
            {
                return ResolveUrl("~\\WEB\\UI\\AppStudio\\Resources\\Images\\SolutionExplorer\\");
            }
        }

        protected virtual string SourecControlImagesPath
        {
            get
            {
                return ResolveUrl("~\\WEB\\UI\\AppStudio\\Resources\\Images\\SourceControl\\");
            }
        }

        private class SoulutionTreeNode : TreeNode
        {
            public SoulutionTreeNode(SolutionExplorer owner)
            {
                Owner = owner;
                this.SourceControlStatus = SourceControlStatus.CheckIn;
            }

            private SolutionExplorer Owner { get; set; }

            public string Type { get; set; }

            public SourceControlStatus SourceControlStatus { get; set; }

            public string SourecControlImagesPath
            {
                get
                {
                    if (Owner != null)
                    {
                        // Without an owner the badge src is only the file name, resolved relative
                        // to the current page.
                        return Owner.SourecControlImagesPath;
                    }
                    return "";
                }
            }

            protected override void RenderPreText(HtmlTextWriter writer)
            {
                // These attributes are queued on the writer and attach to the next tag begun with
                // RenderBeginTag, not to the div written below as raw text.
                writer.AddAttribute("title", this.Text);
                writer.AddAttribute("value", this.Value.ToLower());
                writer.AddAttribute("Type", this.Type.ToLower());
                writer.Write("<div class=\"solutionExplorerIcon\" onclick='" + NavigateUrl + "'>");
                // Checked-in elements get no badge; CheckOut shows checkedOutByCurrent.png and
                // LockedForCheckOut shows checkedOutByOther.png.
                if (SourceControlStatus != SourceControlStatus.CheckIn)
                {
                    writer.Write(string.Format("<img class=\"solutionExplorerSourceControlIcon\"  src=\"{0}{1}.png\" />",
                        SourecControlImagesPath,
                        SourceControlStatus == SourceControlStatus.CheckOut ? "checkedOutByCurrent" : "checkedOutByOther"
                        ));
                }
                writer.Write("</div> ");
                base.RenderPreText(writer);
            }

        }
    }
}
