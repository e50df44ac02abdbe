/*
 * Edits a palette of colors in a grid and keeps the working list in ViewState between postbacks.
 * The first request fills the list from XML in the ColorList query string, turning each child
 * element's text into a Color. Each color is shown in a color picker in its own row. Add and
 * delete first copy every picker's value back into the list by row index, then change the list.
 * OnPreRender binds the grid to the list again, so each change shows up on the same postback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio.Tables
{
	public partial class EditColorList : AdministrationPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			btnAdd.Text = Resources.RsButtons.Add;
			btnClose.Text = Resources.RsButtons.Close;
			TOPTitle.InnerText = Resources.RsFieldLabels.Palette;

			// Translate grid titles
			this.colorGrid.RowDataBound += new GridViewRowEventHandler(OnColorGridRowDataBound);
		}

		/// <summary>
		/// Reading this property first fills ViewState from the query string when it is empty, so
		/// it returns the same list on every postback and never rebuilds it from the query string.
		/// </summary>
		private List<Color> Colors
		{
			get
			{
				EnsureColorList();

				return ViewState["ColorList"] as List<Color>;
			}
			set
			{
				ViewState["ColorList"] = value;
			}
		}

		protected bool IsLeftToRight => GlobalizationInfo.Current.IsLeftToRight;

		protected string Direction => IsLeftToRight ? "ltr" : "rtl";


		/// <summary>
		/// Ensures that ViewState is holding color list
		/// </summary>
		private void EnsureColorList()
		{
			if (ViewState["ColorList"] == null)
			{
				XDocument colorsDocument = null;
				var colorsXml = Request.QueryString["ColorList"];
				// A missing or empty ColorList value is read as an empty Colors element, so the
				// list starts empty rather than failing.
				using (var reader = new StringReader(string.IsNullOrEmpty(colorsXml) ? "<Colors></Colors>" : colorsXml).CreateSafeXmlReader())
				{
					colorsDocument = XDocument.Load(reader);
					// Only the text of each child element under Colors is used; element names are
					// ignored and the document order is kept.
					var colors = 
						colorsDocument.Element("Colors")
							.Elements()
							.Select(c => ColorFromHtml(c.Value))
							.ToList();

					ViewState["ColorList"] = colors;
				}
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			tblMain.Attributes.Add("dir", Direction);
			tableBottom.Attributes.Add("dir", Direction);

			var image = IsLeftToRight ? "WizardLogo.jpg" : "WizardLogoHe_IL.jpg";

			this.TOPTitle.Style["background-image"] = "url(../images/Wizard/" + image + ")";
			this.TOPTitle.Style["background-position"] = IsLeftToRight ? "top right" : "top left";
			this.tableBottomCell.Style.Add(HtmlTextWriterStyle.TextAlign, IsLeftToRight ? "right" : "left");
			
			// The grid is bound here, after any add or delete handler has run, so row i always
			// shows Colors[i].
			colorGrid.DataSource = Colors;
			colorGrid.DataBind();
		}

		/// <summary>
		/// Handles OnRowDataBound event of color grid
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnColorGridRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.Header)
			{
				e.Row.Cells[0].Text = Resources.RsFieldLabels.Color;
				e.Row.Cells[1].Text = Resources.RsButtons.Delete;
			}
			if (e.Row.RowType == DataControlRowType.DataRow)
			{
				var colorPicker = e.Row.FindControl<RadColorPicker>("colorPicker");
				var deleteButton = e.Row.FindControl<ImageButton>("btnDelete");
				// The row index is stored so a delete command can map back to the same position in
				// Colors.
				deleteButton.CommandArgument = e.Row.RowIndex.ToString();
				var itemColor = (Color)e.Row.DataItem;
				colorPicker.SelectedColor = itemColor;

				e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='lightgrey';this.style.cursor='hand';");
				e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='#ffffff'");
			}
		}

		/// <summary>
		/// Handles OnClick event fo add button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnAddClick(object sender, EventArgs e)
		{
			// Picker edits are saved before the new row is added, because the rebind in
			// OnPreRender would otherwise show the list without those edits.
			SaveListColors();
			Colors.Add(Color.White);
		}

		private Color ColorFromHtml(string color)
		{
			try
			{
				if (string.IsNullOrEmpty(color))
				{
					return Color.Empty;
				}
				else
				{
					int colorArgb;
					// Plain hex is read as 0xAARRGGBB; for example "FFFF0000" parses and gives
					// alpha FF, red FF, so opaque red. An input such as "#FF0000" fails here
					// because of the '#'.
					var parsed = int.TryParse (color, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out colorArgb);
					if (parsed)
					{
						return Color.FromArgb(colorArgb);
					}
					else
					{
						// Text that is not plain hex goes to the web color converter; if that
						// throws, the catch returns Color.Empty instead.
						return (Color)(new WebColorConverter()).ConvertFromInvariantString(color);
					}
				}
			}
			catch
			{
				return Color.Empty;
			}
		}

		/// <summary>
		/// Save current list of colors
		/// </summary>
		private void SaveListColors()
		{
			// This relies on the grid rows still matching the list one to one, as they did at the
			// last bind.
			for (var i = 0; i < colorGrid.Rows.Count; i++)
			{
				var row = colorGrid.Rows[i];
				var colorPicker = row.FindControl<RadColorPicker>("colorPicker");
				this.Colors[i] = colorPicker.SelectedColor;
			}
		}

		/// <summary>
		/// Handles RowDeleting evnet of gridview control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void OnColorGridRowDeleting(object sender, GridViewDeleteEventArgs e)
		{
			SaveListColors();
			// The pickers are saved first and the item is then removed at the row's index, so
			// edits in the rows that remain are kept.
			Colors.RemoveAt(e.RowIndex);
		}
	}
}
