/*
 * Renders a web control on the design surface as a div that carries the control's client ID and
 * inline style, with the control's type name followed by its assembly version as the text.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Drawing.Design;
using System.Web.UI.WebControls;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    #region Designer Class

    public class RadUploadCommonDesigner : ControlDesigner
    {
        public override string GetDesignTimeHtml()
        {
            return string.Format("<div id=\"{0}\" style=\"{1}\">{3} {2}</div>", Target.ClientID, Target.Attributes["style"], Target.GetType().Assembly.GetName().Version, Target.GetType().Name);
        }

        private WebControl Target { get { return (WebControl)this.Component; } }
    }
    #endregion
}
