/*
 * Renders a user lookup made of a textbox, a browse image button and a listbox inside a table
 * cell. Before rendering it registers the listbox and textbox on the client and attaches the
 * caller's click and double-click script. It sizes the cell and listbox from HeightList. It also
 * emits a startup script that sets AdvComboView and AdvComboCol from DataSource and DataText and
 * then calls FillUsers().
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;

namespace SelleZo.Sequence.Design.Web.UI.Messaging.RecipientPicker
{
    public class UserRecipientPicker : UserControl
    {
        protected TextBox textBoxUser;
        protected ImageButton Browse;
        protected HtmlTableCell listUserCell;
        protected ListBox listBoxUser;

        public string DataSource
        {
            get; set;
        }

        public string DataText
        {
            get; set;
        }

        /// <summary>
        /// Raw script placed in the listbox's ondblclick attribute.
        /// </summary>
        public string OnClientDbClick
        {
            get; set;
        }

        public string OnClientClick
        {
            get; set;
        }

        /// <summary>
        /// Sets both the listbox height and the style height of its table cell.
        /// </summary>
        public Unit HeightList
        {
            get; set;
        }


        public TextBox UserTextBox
        {
            get
            {
                return this.textBoxUser;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.RegisterControlOnClient(this.listBoxUser);
            this.RegisterControlOnClient(this.textBoxUser);
            this.listBoxUser.Attributes.Add("onclick", this.OnClientClick);
            this.listBoxUser.Attributes.Add("ondblclick", this.OnClientDbClick);
            // When HeightList is unset, Unit.Empty gives an empty string, so the style height is
            // blank.
            this.listUserCell.Style.Add("height", this.HeightList.ToString());
            this.listBoxUser.Height = this.HeightList;
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("var AdvComboView = '{0}';", this.DataSource);
            builder.AppendFormat("var AdvComboCol = '{0}';", this.DataText);
            builder.AppendFormat("FillUsers(); ", this.DataSource);

            // Registered under typeof(Page) with the key "intial". A page emits only the first
            // script registered under that type and key, so a second picker's variables are not
            // written.
            Page.ClientScript.RegisterStartupScript(typeof(Page), "intial", builder.ToString(), true);
        }
    }
}
