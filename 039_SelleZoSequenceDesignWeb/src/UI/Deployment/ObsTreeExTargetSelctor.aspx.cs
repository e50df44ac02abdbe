/*
 * Page whose first wizard page holds a group picker, which it hands the request's parentGroupId as
 * the picker's parent group during init.
 */
namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    using System;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Obs;
    using SelleZo.Sequence.Client.Web;

    public class ObsMappingTargetSelector : DeploymentPage
    {
        protected WizardForm WizardForm;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var groupPicker = this.WizardForm.WizardPages[0].FindControl<ObsMappingGroupPicker>("groupPicker");
            // int.Parse throws if parentGroupId is missing or not a number.
            var parentGroupId = int.Parse(Request["parentGroupId"]);
            groupPicker.ParentGroupId = parentGroupId;
        }
    }
}
