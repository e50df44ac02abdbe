/*
 * Organization-structure page. It lays out the tree, frame and search panels by the user's text
 * direction and sets localized tooltips. On every request it emits a script with the search
 * prompts. Its permission message is a fixed English string.
 */
namespace SelleZo.Sequence.Studio
{
    using System;
    using System.Web.UI;
    using SelleZo.Rad.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Obs;
    using SelleZo.Sequence.Studio.Resources;
    using SelleZo.Sequence.Web.Utility;

    public partial class OrganizationDefault : ObsSecuredPage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            var ltr = CurrentUser.CurrentUserInfo.Ltr;
            treePanel.CssClass = "treePanel-" + (ltr ? "left" : "right");
            framePanel.CssClass = "framePanel-" + (ltr ? "left" : "right");
            organizationTree.Attributes.Add("dir", ltr ? "ltr" : "rtl");

            // CSS classes are appended rather than replaced, so classes from the markup are kept.
            searchPanel.CssClass += " search-panel-" + (ltr ? "Ltr" : "Rtl");
            // The filter button's alignment mirrors the search button's: in left-to-right layout
            // the filter panel gets textAlignRtl and the search panel gets textAlignLtr.
            filterButtonPanel.CssClass += ltr ? " textAlignRtl" : " textAlignLtr";
            searchButtonPanel.CssClass += ltr ? " textAlignLtr" : " textAlignRtl";

            menuItemEmployees.ToolTip = RsText.SearchEmployee;
            menuItemGroups.ToolTip = RsText.SearchGroup;
            // Only on the first request: sets the direction-specific background classes, the side
            // for the text box buttons, and the default empty message for group search.
            if (!IsPostBack)
            {
                var groupDivClass = " background" + (ltr ? "Ltr" : "Rtl") + " groupsPosition" + (ltr ? "Ltr" : "Rtl");
                var employeeDivClass = " background" + (ltr ? "Ltr" : "Rtl") + " employeesPosition" + (ltr ? "Ltr" : "Rtl");
                btnSearchFilter.Attributes["class"] += " background" + (ltr ? "Ltr" : "Rtl");
                searchButton.Attributes["class"] += " background" + (ltr ? "Ltr" : "Rtl");
                searchTextBox.ButtonsPosition = ltr ? InputButtonsPosition.Left : InputButtonsPosition.Right;
                menuItemGroups.CssClass += groupDivClass;
                menuItemEmployees.CssClass += employeeDivClass;
                searchTextBox.EmptyMessage = RsText.SearchGroup;
            }

            // Registered through ScriptManager on every request, so the variables are also emitted
            // on partial postbacks. searchEmployee is assigned without var and so becomes a
            // global.
            ScriptManager.RegisterStartupScript(
                this,
                GetType(),
                "variables",
                string.Format(
                    "var searchGroup = \"{0}\";\nsearchEmployee=\"{1}\";\nvar searchCriteriaIsEmpty = \"{2}\";\n",
                    RsText.SearchGroup,
                    RsText.SearchEmployee,
                    RsAlerts.SearchCriteriaIsEmpty),
                true);
        }

        /// <summary>
        /// The message returned to ObsSecuredPage for a failed permission check is not localized.
        /// </summary>
        protected override string GetPermissionViolationMessage()
        {
            return "You don't have sufficient permissions to access organization structure.";
        }
    }
}
