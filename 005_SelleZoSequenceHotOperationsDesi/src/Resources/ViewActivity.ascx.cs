/*
 * Lets the user pick one resource group for a hot-operation solution, keeping the chosen group id
 * and display name in hidden fields. On the first pre-render it fills those fields from the
 * solution's existing root group, found through the obs service, and emits a script that selects
 * that group's tree node. The custom validator accepts the selection only when the hidden id
 * parses as an integer. SaveTo then builds a new root group from that id, and only when the page
 * is valid.
 */
using SelleZo.Sequence.Design.Web.UI.Obs;
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Resources
{
    public partial class AssignResources : SolutionDesignerViewBase<HotOperationSolution>
    {
        private int selectedGroupId;

        /// <summary>
        /// Passes straight through to the tree control; the wizard sets it to 250 pixels in its
        /// compact layout.
        /// </summary>
        public System.Web.UI.WebControls.Unit Height
        {
            get { return ObsTree.Height; }
            set { ObsTree.Height = value; }
        }

        /// <summary>
        /// Returns null when the hidden field is empty or not numeric, so callers can tell "nothing
        /// chosen" from a real id.
        /// </summary>
        internal int? SelectedResourceGroupId
        {
            get
            {
                int id;
                if (int.TryParse(groupIdHidden.Value, out id))
                {
                    return id;
                }
                return null;
            }
        }

        #region overridden methods
        protected override void OnPreRender(EventArgs e)
        {
            // Seeding happens once, so later requests keep whatever group the user picked instead
            // of reloading the saved one.
            if (!Initialized)
            {
                //get selected group
                if (Solution.RootResourceGroup != null && Solution.RootResourceGroup is ObsResourceGroup)
                {
                    var id = Solution.RootResourceGroup.Id;
                    var group = SequencePage.Engine
                        .GetService<SelleZo.Sequence.Runtime.IObsService>()
                        .GetGroupById(id);
                    if (group != null)
                    {
                        groupIdHidden.Value = group.GroupId.ToString();
                        GroupNameHidden.Value = group.DisplayName;
                        // The script gets the root group's Id, e.g. 42 yields
                        // "setSelectedTreeNode(42); ", while the hidden field stores the looked-up
                        // GroupId.
                        this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Control), "selected", "setSelectedTreeNode(" + id + "); ", true);
                    }
                }

                Initialized = true;
            }
            //Set value even on PreInit due to need Obs Tree lazy load
            groupNameTextBox.Text = GroupNameHidden.Value;
            // These registrations sit outside the guard, so they run on every request.
            this.RegisterControlOnClient(groupIdHidden);
            this.RegisterControlOnClient(groupNameTextBox);
            this.RegisterControlOnClient(GroupNameHidden);
        }
        #endregion

        #region implemented abstract members of SolutionDesignerViewBase
        public override void SaveTo(HotOperationSolution hotOperationSolution)
        {
            // An invalid page leaves the solution's root group as it was.
            if (!Page.IsValid)
            {
                return;
            }

            // int.Parse relies on the validator's check, which Page.IsValid confirmed above.
            hotOperationSolution.RootResourceGroup =
                new ObsResourceGroup { GroupId = int.Parse(groupIdHidden.Value) };
        }
        #endregion

        #region event handlers
        protected void GroupSelectedValidatorServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
        {
            // An empty hidden field fails here, which blocks both SaveTo and the wizard's hand-off
            // to the allocation page.
            args.IsValid = int.TryParse(groupIdHidden.Value, out selectedGroupId);

        }
        #endregion
    }
}
