/*
 * Lays out task properties like the message properties view, except that the MessageDetails
 * property becomes a clickable row that opens a message details dialog in a new browser window;
 * every other property uses the base row.
 */
using System;
using SelleZo.Sequence.Client.Messaging;
using SelleZo.Sequence.Client.Models;
using SelleZo.Sequence.Client.Views;
using SelleZo.Sequence.Client.Web.Utils;
using SelleZo.Sequence.Globalization;
using System.Web;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Client.Web.UI.Views
{
    [Obsolete]
	public class TaskPropertiesView : MessagePropertiesView, ITaskPropertiesUIView
	{
        protected override TableRow CreatePropertyRow(PropertyData property)
        {
            if (property.Name == "MessageDetails")
            {
                return CreateMessageDetailsRow(property);
            }
            return base.CreatePropertyRow(property);
        }

        TableRow CreateMessageDetailsRow(PropertyData property)
        {
            TableRow row = new TableRow();

            //first cell is emply for padding
            row.Cells.Add(new TableCell() { Text = "&#160;" });

            TableCell cell = new TableCell();
            row.Cells.Add(cell);
            cell.Style.Add("text-decoration", "underline");
            cell.Style.Add("cursor", "pointer");
            // The property's Tag must be a boxed int, the message instance id. It is formatted
            // invariantly and passed, with the current culture and UI culture names, to the
            // runtime dialog URL.
            cell.Attributes.Add("onclick", string.Format("window.open('{0}?view=MessageDetailsView&messageInstanceId={1}&culture={2}&uiculture={3}','','status=no,width=650px,height=550px,center=yes')",
                PathUtil.RuntimeDialogUrl, ((int)property.Tag).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), GlobalizationInfo.Current.Culture.Name, GlobalizationInfo.Current.UICulture.Name));
            cell.Text = HttpUtility.HtmlEncode(property.LocalizedName);
            return row;
        }
	}
}
