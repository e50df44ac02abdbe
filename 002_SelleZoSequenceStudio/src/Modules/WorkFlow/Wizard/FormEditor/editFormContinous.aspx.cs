/*
 * Renders a multi-record form in design mode as one horizontal row. Each field gets one cell in
 * tab order, with its tooltip in the matching cell of a caption row, and a delete image column
 * comes last. It also emits client variables holding the current user id and empty or zero record
 * and instance placeholders. The form's background color is applied to both tables, and the Next
 * button gets a system caption. The cells are rebuilt on every request.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Design.Web.UI.Forms;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Studio.Modules.WorkFlow.Wizard.FormEditor
{
    public class editFormContinous : FormPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.HtmlControls.HtmlTable tableActivity;
        protected System.Web.UI.HtmlControls.HtmlTable DataTbl;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowLable;
        protected System.Web.UI.HtmlControls.HtmlTableRow rowActivity;
        protected System.Web.UI.HtmlControls.HtmlTableCell updateCell;
        protected System.Web.UI.HtmlControls.HtmlInputButton Next;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The placeholders start as empty strings or 0 for client script to fill in later.
            Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "setVariables",
                    "<script type=\"text/javascript\">\n<!--" +
                    "var CrtEmpID='" + CurrentUser.UserId + "';\n\t" +
                    "var DataForm='';\n\t" +
                    "var PortName='';\n\t" +
                    "var RecID = 0;\n\t" +
                    "var ActDone=0;\n\t" +
                    "var workflowInstanceId = 0;\n\t" +
                    "var activityInstanceId = 0;\n" +
                    "//-->\n</script>\n");

            this.DataTbl.Style.Add("background-color", FormDesigner.Form.Style.BackgroundColor);
            this.tableActivity.Style.Add("background-color", FormDesigner.Form.Style.BackgroundColor);
            // The caption comes from Util.GetSystemButton and is not fixed text.
            Next.Value = Util.GetSystemButton(2);
            DisplayRow();
        }

        private void DisplayRow()
		{
			// Will determine that the form need to be created RTL or LTR
			bool isLtr = !FormDesigner.UICulture.TextInfo.IsRightToLeft;

			//creating the List
			if (FormDesigner.Form.Fields.Count > 0)
			{
			    // Tab order sets the column order from left to right; fields with equal TabOrder
			    // keep their collection order because OrderBy is stable.
			    var sortedFields = FormDesigner.Form.Fields.OrderBy(field => field.TabOrder);
                
				foreach (FormField currentField in sortedFields)
				{
					InputField inputField = currentField as InputField;
					
					// Adding Fields
					HtmlTableCell tableAddActiFlesCell = new HtmlTableCell();
					tableAddActiFlesCell.Align = "center";
					tableAddActiFlesCell.VAlign = "top";

					HtmlTable tableAddActiFles1 = new HtmlTable();
					tableAddActiFles1.Attributes.Add("class", "clsdataTbl");
					// A field named Amount gets the table id TAmount, and the tag attribute
					// carries the field's Id so client script can map a column back to its field.
					tableAddActiFles1.ID = "T" + currentField.Name;
					tableAddActiFles1.Attributes.Add("tag", currentField.Id.ToString());

					// row for Caption add activity fles
					HtmlTableRow rowAddActiFlesCaption = new HtmlTableRow();

					HtmlTableCell cell = new HtmlTableCell();
					cell.Align = "center";
					cell.VAlign = "top";
					cell.Attributes.Add("nowrap", "true");

					// True is passed as the multi-form flag whatever the form's own setting, so
					// each field renders in its multi-record style.
					string displayField = currentField.DisplayFieldDesignMode(true, isLtr);

					if (currentField is ImageField)
					{
						// This page is two folders deeper than the template URLs assume, so the
						// relative path is lengthened.
						displayField = displayField.Replace("(../../Templates",
							"(../../../../Templates");
					}

					cell.InnerHtml = displayField;
					rowAddActiFlesCaption.Cells.Add(cell);

					tableAddActiFles1.Rows.Add(rowAddActiFlesCaption);

					tableAddActiFlesCell.Controls.Add(tableAddActiFles1);
					this.rowActivity.Cells.Add(tableAddActiFlesCell);

					// Lable For Fields
                    HtmlTableCell tableAddActiLbl = new HtmlTableCell();
                    tableAddActiLbl.Align = "center";
                    tableAddActiLbl.Attributes.Add("class", "clsFormTitle");

                    // The tooltip goes into the caption cell at the same index as the field's
                    // cell, so captions line up with their columns.
                    tableAddActiLbl.InnerHtml = currentField.Tooltip;

					this.rowLable.Cells.Add(tableAddActiLbl);
				}
			}

			// Add the delete column
			HtmlTableCell delCell = new HtmlTableCell();
			
			// The delete column and the blank caption cell are added even when the form has no
			// fields, so both rows always end with one extra cell.
			delCell.Align = "center";
			
			HtmlImage deleteButton = new HtmlImage();
			deleteButton.Src = "../../../../images/Icons/del.gif";
			// The fixed id Upd0 gives client script one known element for the delete action.
			deleteButton.ID = "Upd0";
			deleteButton.Attributes.Add("type", "button");
			deleteButton.Attributes.Add("cursor", "Hand");
			deleteButton.Attributes.Add("alt", "Delete");
			delCell.Controls.Add(deleteButton);

			this.rowActivity.Cells.Add(delCell);

			HtmlTableCell emptyCell = new HtmlTableCell();
			emptyCell.InnerHtml = "&nbsp;";
			emptyCell.Attributes.Add("class", "clsFormTitle");
			this.rowLable.Cells.Add(emptyCell);
		}
    }
}
