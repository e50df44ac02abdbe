/*
 * Server side of the client widget "$ft.SEQFT.SolutionSelectorMenu", rendered into
 * SolutionSelectorMenuPanel. Each WidgetOption property reads the hosting page's SolutionContext
 * or IncludeRootGroup. The control therefore works only on a HotOperationsPortalBasePage, which
 * adds it in OnLoad after access passes; on any other page the cast throws. Its two script files
 * are registered during pre-render.
 */
using SelleZo.Sequence.Flowtime.Controls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Utility;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.HotOperations.Web.UserControls
{
    public class HotOperationSolutionSelector : WidgetControl
    {
        protected Panel SolutionSelectorMenuPanel;

        [WidgetOption("hotOperationSolutionAlias")]
        protected string HotOperationSolutionAlias
        {
            get
            {
                // Alias, Id and the root group id below all come from the same Solution instance,
                // loaded once per context.
                return ((HotOperationsPortalBasePage)Page).SolutionContext.Solution.Alias;
            }
        }

        [WidgetOption("hotOperationSolutionId")]
        protected Guid HotOperationSolutionId
        {
            get 
            {
                return ((HotOperationsPortalBasePage)Page).SolutionContext.Solution.Id;
            }
        }

        [WidgetOption("solutions")]
        protected IEnumerable<HotOperationSolutionContext.SolutionData> Solutions
        {
            get 
            {

                return ((HotOperationsPortalBasePage)Page).SolutionContext.Solutions;
            }
        }

        [WidgetOption("solutionGroups")]
        protected IDictionary<int, string> SolutionGroups
        {
            get
            {
                // Follows the page's RoleName: operation-manager pages get their group list,
                // team-leader pages theirs, and team-member pages an empty one with a GroupId of
                // 0.
                return ((HotOperationsPortalBasePage)Page).SolutionContext.SolutionGroups;
            }
        }

        [WidgetOption("hotOperationGroupId")]
        protected int HotOperationGroupId
        {
            get
            {
                return ((HotOperationsPortalBasePage)Page).SolutionContext.GroupId;
            }
        }

        [WidgetOption("hotOperationRootGroupId")]
        protected int HotOperationRootGroupId
        {
            get
            {
                return ((HotOperationsPortalBasePage)Page).SolutionContext.Solution.RootResourceGroup.Id;
            }
        }

        [WidgetOption("hotOperationIncludeRootGroup")]
        protected bool IncludeRootGroup
        {
            get
            {
                // Read from the page rather than the context; among the pages shown, only the
                // team-leader TasksList returns true.
                return ((HotOperationsPortalBasePage)Page).IncludeRootGroup;
            }
        }

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.SolutionSelectorMenu"; }
        }

        protected string HotOperationsSharedResourcesPath
        {
            get
            {
                // Shared-resources path to which the script file names below are appended.
                return PathUtil.SharedResourcesVirtualPath + "Components/HotOperations/Flowtime/";
            }
        }

        protected override Panel ContainerPanel
        {
            get { return SolutionSelectorMenuPanel; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The check keeps a second include of the shared hoGeneral script off the page.
            if (!Page.ClientScript.IsClientScriptIncludeRegistered("hoGeneral"))
            {
                Page.ClientScript.RegisterClientScriptInclude("hoGeneral", UrlUtility.GetFingerprint(HotOperationsSharedResourcesPath + "js/hoGeneral.min.js"));
            }
            Page.ClientScript.RegisterClientScriptInclude("hoSolutionSelectorMenu", UrlUtility.GetFingerprint(HotOperationsSharedResourcesPath + "js/hoSolutionSelectorMenu.min.js"));
        }
    }
}
