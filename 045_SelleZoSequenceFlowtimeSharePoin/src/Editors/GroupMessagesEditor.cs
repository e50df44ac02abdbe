/*
 * Extends the user messages editor with a cascade-down check box and a group list, for
 * GroupMessages web parts. The group list holds only groups the current user belongs to and also
 * administers. The groups are sorted by display name and use group ids as item values. Both sync
 * methods run the base message settings first and then copy the two extra values.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System.Linq;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    /// <summary>
    /// Provides a user interface for editing the GroupMessages server control properties within a Web Parts Framework WebPart control.
    /// </summary>
    public class GroupMessagesEditor : UserMessagesEditor
    {
        private CheckBox cascadeDownChk;
        private DropDownList groupsDropDownList;

        protected bool CascadeDown
        {
            get
            {
                EnsureChildControls();
                return cascadeDownChk.Checked;
            }
            set
            {
                EnsureChildControls();
                cascadeDownChk.Checked = value;
            }
        }

        /// <summary>
        /// With no groups in the list, SelectedValue is empty and parsing fails, so the getter
        /// returns 0.
        /// </summary>
        protected int GroupId
        {
            get
            {
                EnsureChildControls();
                int groupId;
                int.TryParse(groupsDropDownList.SelectedValue, out groupId);
                return groupId;
            }
            set
            {
                EnsureChildControls();
                // Selects the saved group only if it is in the list, for example it is absent when
                // the user is no longer an admin of it.
                if (groupsDropDownList.Items.FindByValue(value.ToString()) != null)
                    groupsDropDownList.SelectedValue = value.ToString();
            }
        }

        /// <summary>
        /// The column table fetches its columns from the group messages service under ServicePath.
        /// </summary>
        protected override string Service
        {
            get { return ServicePath + "GroupMessagesService.svc/GetColumns"; }
        }
        
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            CreateBooleanEditorPart("CascadeDown", @RsManager.GetString("CascadeDown"), out cascadeDownChk);
            CreateDropDownListEditorPart("group", @RsManager.GetString("Groups"), true, out groupsDropDownList);

            groupsDropDownList.EnableViewState = true;

            var obsService = Engine.GetService<IObsService>();
            var auth = Engine.GetCurrentUserWithCheck();

            var user = obsService.GetUserByUserId(auth.UserId);

            // A group is kept only if its admin list contains the current user's id. This queries
            // the admins once for every group the user belongs to.
            var groups = user.MemberOf.OrderBy(g => g.DisplayName).Where(t => obsService.GetAdminsInGroup(t.GroupId).Where(a => a.UserId == user.UserId).Count() > 0).ToList();

            groupsDropDownList.DataSource = groups;
            groupsDropDownList.DataTextField = "DisplayName";
            groupsDropDownList.DataValueField = "GroupId";
            groupsDropDownList.DataBind();
        }

        public override void SyncChanges()
        {
            base.SyncChanges();

            var panel = this.WebPartToEdit as GroupMessages;

            if (panel != null)
            {
                CascadeDown = panel.CascadeDown;
                GroupId = panel.GroupId;
            }
        }

        public override bool ApplyChanges()
        {
            // The base result is ignored. The return value reflects only whether the web part is a
            // GroupMessages.
            base.ApplyChanges();

            var panel = this.WebPartToEdit as GroupMessages;

            if (panel != null)
            {
                panel.CascadeDown = CascadeDown;
                panel.GroupId = GroupId;

                return true;
            }

            return false;
        }
    }
}
