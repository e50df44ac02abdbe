using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>What the user may do with the tree's nodes: edit their text, drag them, check child nodes with their parent, keep a single expanded path.</summary>
    public partial class RadTreeView
    {
        public virtual bool AllowNodeEditing
        {
            get { return GetViewStateValue("AllowNodeEditing", false); }
            set { ViewState["AllowNodeEditing"] = value; }
        }

        public virtual bool EnableDragAndDrop
        {
            get { return GetViewStateValue("EnableDragAndDrop", false); }
            set { ViewState["EnableDragAndDrop"] = value; }
        }

        public virtual bool CheckChildNodes
        {
            get { return GetViewStateValue("CheckChildNodes", false); }
            set { ViewState["CheckChildNodes"] = value; }
        }

        public virtual bool SingleExpandPath
        {
            get { return GetViewStateValue("SingleExpandPath", false); }
            set { ViewState["SingleExpandPath"] = value; }
        }
    }
}
