/*
 * Wraps a user text box and list box that the host page configures through plain properties. At
 * pre-render, both controls are exposed to client script, and the OnClientClick and
 * OnClientDbClick strings are attached to the list box. The list and its table cell are sized from
 * HeightList. A startup script sets the globals AdvComboView and AdvComboCol from DataSource and
 * DataText and then calls FillUsers.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public partial class UserPicker : SequenceUserControl
    {
        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        public string DataSource
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the text was displayed.
        /// </summary>
        public string DataText
        {
            get;
            set;
        }

        public string OnClientDbClick
        {
            get;
            set;
        }

        public string OnClientClick
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the listbox height.
        /// </summary>
        public Unit HeightList
        {
            get;
            set;
        }

        public TextBox UserTextBox
        {
            get { return this.textBoxUser; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterControlOnClient(this.listBoxUser);
            this.RegisterControlOnClient(this.textBoxUser);
            this.listBoxUser.Attributes.Add("onclick", this.OnClientClick);
            this.listBoxUser.Attributes.Add("ondblclick", this.OnClientDbClick);
            this.listBoxUser.Height = this.HeightList;
            // The cell gets the list's height in Unit's string form, such as 200px.
            this.listUserCell.Style.Add("height", this.HeightList.ToString());

            StringBuilder script = new StringBuilder();
            script.AppendFormat("var AdvComboView = '{0}';", this.DataSource);
            script.AppendFormat("var AdvComboCol = '{0}';", this.DataText);
            // The format string has no placeholder, so only the call text is written and the
            // DataSource argument is ignored.
            script.AppendFormat("FillUsers(); ", this.DataSource);
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "intial", script.ToString(), true);
        }
    }
}
