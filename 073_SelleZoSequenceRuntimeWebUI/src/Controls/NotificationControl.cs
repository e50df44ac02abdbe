/*
 * Builds a one-row notification banner as an HTML table, with an icon cell and a message cell.
 * LoadErrorMessage chooses which icon is shown. The message is either shown as given or looked up
 * as a resource key through RsManager. The properties are read only when the child controls are
 * built, so they must be set before that happens.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Runtime.Web.UI.DataTypes;
using SelleZo.Sequence.Security;
using System.Text;
using System.Web;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Data;
namespace SelleZo.Sequence.Runtime.Web.UI.Controls
{
    public class NotificationControl : Control
    {
        /// <summary>
        /// The path is computed once, when the type is first used, and shared by every instance.
        /// </summary>
        static private string imagesPath = VirtualPathUtility.ToAbsolute("~/Shared Resources/images/");
        public String Message { get; set; }
        public bool IsResourceKey { get; set; }
        public bool LoadErrorMessage { get; set; }

        protected string ImagesPath{ get{ return imagesPath; } }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The inline styles fix the banner's look regardless of page CSS: 92% wide, thin top
            // and bottom borders, and a 45px top margin.
            HtmlTable textWrapper = new HtmlTable();
            textWrapper.CellPadding = textWrapper.CellSpacing = 0;
            textWrapper.Style.Add("Width", "92%");
   
            textWrapper.Style.Add("border-top", "solid 1px #CADAFA");
            textWrapper.Style.Add("border-bottom", "solid 1px #CADAFA");
            textWrapper.Style.Add(HtmlTextWriterStyle.FontFamily, "Tahoma");
            textWrapper.Style.Add(HtmlTextWriterStyle.FontSize, "11pt");
            textWrapper.Style.Add(HtmlTextWriterStyle.FontWeight, "#bold");
            textWrapper.Style.Add(HtmlTextWriterStyle.Color, "#00309C");
            textWrapper.Style.Add(HtmlTextWriterStyle.BackgroundColor, "White");
            textWrapper.Style.Add(HtmlTextWriterStyle.Margin, "25px");
            textWrapper.Style.Add(HtmlTextWriterStyle.MarginTop, "45px");

            HtmlTableRow htmlTableRow = new HtmlTableRow();
            HtmlTableCell htmlTableCell = new HtmlTableCell();
            // The icon cell keeps a fixed 28px width; the second cell's 100% width takes whatever
            // space is left.
            htmlTableCell.Style.Add(HtmlTextWriterStyle.Width, "28px");

            htmlTableCell.Attributes.Add("align", "center");


            HtmlImage image = new HtmlImage();

            string ImagePath = ImagesPath;

            if (!LoadErrorMessage)
            {
                // The standard icon is used unless LoadErrorMessage is set, in which case
                // confirm01.png is shown.
                image.Src = ImagePath + "RunTime/confirm.png";
            }
            else
            {
                image.Src = ImagePath + "RunTime/confirm01.png";
            }

            htmlTableCell.Controls.Add(image);
            htmlTableRow.Cells.Add(htmlTableCell);
            htmlTableCell = new HtmlTableCell();
            htmlTableCell.Style.Add(HtmlTextWriterStyle.Width, "100%");
            // A null Message leaves the text cell empty. InnerText HTML-encodes whatever text is
            // assigned.
            if (Message != null)
            {
                if (IsResourceKey)
                {
                    // RsManager.GetString returns the key itself when no resource matches, so an
                    // unknown key is shown as it stands.
                    htmlTableCell.InnerText = Localization.RsManager.GetString(Message);
                }
                else
                {
                    htmlTableCell.InnerText = Message;
                }
            }
            htmlTableRow.Cells.Add(htmlTableCell);
            textWrapper.Rows.Add(htmlTableRow);

            this.Controls.Add(textWrapper);
        }
    }
}
