/*
 * Empty control that marks a gap between toolbar button groups; just before rendering it always
 * gets the class xstbSeparator, replacing any class already set.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Xml.Schemas
{
    internal class XmlSchemaTreeToolbarSeparator : WebControl
    {
        protected override void OnPreRender(EventArgs e)
        {
            CssClass = "xstbSeparator";
            base.OnPreRender(e);
        }
    }
}
