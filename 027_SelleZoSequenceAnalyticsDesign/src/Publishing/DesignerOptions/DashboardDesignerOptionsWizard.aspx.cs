/*
 * Hosts the dashboard designer options wizard; its load and save handlers are empty, so its
 * behavior comes from its markup and the SequencePage base class.
 */
namespace SelleZo.Sequence.Analytics.Design.Publishing.DesignerOptions
{
    using System;
    using SelleZo.Sequence.Design.Web.UI;

    public partial class DashboardDesignerOptionsWizard : SequencePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
        }
    }
}
