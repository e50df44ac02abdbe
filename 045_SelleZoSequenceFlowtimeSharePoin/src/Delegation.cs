/*
 * Shows a delegation grid as a web part that uses only the inherited grid settings and standard
 * editors.
 */
using System.ComponentModel;
using SelleZo.Sequence.Flowtime.Controls;


namespace SelleZo.Sequence.Flowtime.SharePoint
{
    [ToolboxItemAttribute(false)]
    public class Delegation : GridWebPart<DelegationGridControl>
    {
        public override DelegationGridControl GetControl()
        {
            return this.Page.LoadControl(ControlTemplatesUrl + "DelegationGridControl.ascx") as DelegationGridControl;
        }


    }
}
