/*
 * Keeps the drop-down list's data-binding fields and drop-down settings in ViewState under the
 * class's own keys. DataTextField and DataValueField are overridden to read with "" as their
 * default, the size settings default to Unit.Empty and the flag defaults to false.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>The size and opening direction of the drop-down list's drop-down.</summary>
    public partial class RadDropDownList
    {
        [DefaultValue("")]
        public override string DataTextField
        {
            get { return GetViewStateValue("DataTextField", string.Empty); }
            set { ViewState["DataTextField"] = value; }
        }

        [DefaultValue("")]
        public override string DataValueField
        {
            get { return GetViewStateValue("DataValueField", string.Empty); }
            set { ViewState["DataValueField"] = value; }
        }

        public virtual Unit DropDownHeight
        {
            // Unit.Empty is the value used when no height is set; the width setting below works
            // the same way.
            get { return GetViewStateValue("DropDownHeight", Unit.Empty); }
            set { ViewState["DropDownHeight"] = value; }
        }

        public virtual Unit DropDownWidth
        {
            get { return GetViewStateValue("DropDownWidth", Unit.Empty); }
            set { ViewState["DropDownWidth"] = value; }
        }

        public virtual DropDownListExpandDirection ExpandDirection
        {
            // An unset direction reads as the enum member whose value is 0.
            get { return GetViewStateValue("ExpandDirection", default(DropDownListExpandDirection)); }
            set { ViewState["ExpandDirection"] = value; }
        }

        public virtual bool EnableVirtualScrolling
        {
            get { return GetViewStateValue("EnableVirtualScrolling", false); }
            set { ViewState["EnableVirtualScrolling"] = value; }
        }
    }
}
