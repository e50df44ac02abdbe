/*
 * Hosts the permission grid on its first wizard page. When the grid raises TableNeeded, the page
 * hands itself over as the grid's EntityQueryPage, which supplies the table id and query path.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using System;
    using System.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public partial class TablePermissions : EntityQueryPage
    {
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The handler is attached in OnLoad, so the grid can ask for the page in later stages
            // of the same request.
            this.WizardForm.WizardPages[0].FindControl<TablePermissionGrid>("TablePermissionGridControl")
                .TableNeeded += OnTableNeeded;
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTableNeeded(object sender, EventArgs e)
        {
            this.WizardForm.WizardPages[0].FindControl<TablePermissionGrid>("TablePermissionGridControl").EntityQueryPage = this;
        }
    }
}
