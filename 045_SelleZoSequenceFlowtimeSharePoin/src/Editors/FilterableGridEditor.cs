/*
 * Adds a user-filterable check box to the grid editor and copies its value to and from a
 * FilterableGridWebPart, after the base grid settings have been handled.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Flowtime.Controls;

namespace SelleZo.Sequence.Flowtime.SharePoint.Editors
{
    public abstract class FilterableGridEditor<T> : GridEditor<T> where T : FilterableGridControl
    {
        private CheckBox userfilterableChk;

        protected bool UserFilterable
        {
            get
            {
                EnsureChildControls();
                return userfilterableChk.Checked;
            }
            set
            {
                EnsureChildControls();
                userfilterableChk.Checked = value;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // This is built after base.CreateChildControls, so the check box appears below all of
            // the grid settings.
            CreateBooleanEditorPart("userFilterable", @RsManager.GetString("UserFilterable"), out userfilterableChk);
        }

        public override bool ApplyChanges()
        {
            // The base result is not used. The returned value depends only on whether the web part
            // is a FilterableGridWebPart<T>.
            base.ApplyChanges();
            var webPartEditor = this.WebPartToEdit as FilterableGridWebPart<T>;
            if (webPartEditor != null)
            {
                webPartEditor.UserFilterable = UserFilterable;
                return true;
            }
            return false;
        }

        public override void SyncChanges()
        {
            base.SyncChanges();
            var webPartEditor = this.WebPartToEdit as FilterableGridWebPart<T>;
            if (webPartEditor != null)
            {
                UserFilterable = webPartEditor.UserFilterable;
            }
        }
    }
}
