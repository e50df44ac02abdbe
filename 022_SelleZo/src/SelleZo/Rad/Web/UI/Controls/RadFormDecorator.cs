/*
 * Keeps which elements the form decorator styles, and the id of the zone it styles, in ViewState;
 * an unset DecoratedControls reads as the enum member whose value is 0, and an unset zone id reads
 * as "".
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>Which page elements the form decorator styles, and where.</summary>
    public partial class RadFormDecorator
    {
        public virtual FormDecoratorDecoratedControls DecoratedControls
        {
            get { return GetViewStateValue("DecoratedControls", default(FormDecoratorDecoratedControls)); }
            set { ViewState["DecoratedControls"] = value; }
        }

        public virtual string DecorationZoneID
        {
            get { return GetViewStateValue("DecorationZoneID", string.Empty); }
            set { ViewState["DecorationZoneID"] = value; }
        }
    }
}
