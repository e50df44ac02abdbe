/*
 * User control for the data model toolbox. It keeps a read-only flag in view state and, before
 * rendering, puts a script defining a global isReadOnly variable at the start of the page header.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.UXStudio.DataModel;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup
{
    public class DataModelToolbox : System.Web.UI.UserControl
    {
        protected DataSourceTree DataSourceTreeControl;

        /// <summary>
        /// Kept in ViewState, so a value set during one request is still there after a postback.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return UIExtensions.Get<bool>(this.ViewState, "IsReadOnly");
            }
            set
            {
                UIExtensions.Set<bool>(this.ViewState, "IsReadOnly", value);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            // AddAt(0) puts the script first in the head, before scripts that may read isReadOnly.
            // ToLower turns "True" into the JavaScript literal true.
            Page.Header.Controls.AddAt(0, new LiteralControl(@"
                <script language='javascript' type='text/javascript'>
                    var isReadOnly = " + IsReadOnly.ToString().ToLower() + @";
                </script>"));
            base.OnPreRender(e);
        }
    }
}
