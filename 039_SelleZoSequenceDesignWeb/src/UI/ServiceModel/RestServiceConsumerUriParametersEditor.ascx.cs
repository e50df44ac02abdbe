/*
 * Edits a name-to-type map of URI parameters in a grid, with one row per entry holding a name box
 * and a drop-down of built-in XSD types. The map lives in view state. The grid is bound from it
 * once, and Save rebuilds the map from the rows as they stand after editing.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.ServiceModel
{
	public class RestServiceConsumerUriParametersEditor : SequenceUserControl
	{
		protected GridView UriParametersGridView;

		/// <summary>
		/// Kept in view state so the one-time bind survives postbacks; after it, rows are restored
		/// by the grid's own state rather than rebound.
		/// </summary>
		private bool Initialized
		{
			get { return ViewState.Get<bool>("Initialized"); }
			set { ViewState.Set<bool>("Initialized", value); }
		}

		internal Dictionary<string,string> UriParameters
		{
			get { return ViewState.Get<Dictionary<string, string>>("UriParameters"); }
			set { ViewState.Set<Dictionary<string, string>>("UriParameters", value); }
		}

		internal void Save()
		{
			UriParameters?.Clear();
			// Rows are read in order, so two rows with the same name leave only the later row's
			// type in the map.
			foreach(GridViewRow row in UriParametersGridView.Rows)
			{
				TextBox nameTextBox = row.FindControl<TextBox>("UriParameterNameTextBox");
				DropDownList typeDropDownList = row.FindControl<DropDownList>("UriParamterTypeDropDownList");
				UriParameters[nameTextBox.Text] = typeDropDownList.SelectedValue;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (!Initialized)
			{
				UriParametersGridView.DataSource = UriParameters;
				UriParametersGridView.DataBind();
				Initialized = true;
			}
		}

		protected void OnUriParametersGridViewRowDataBound(object sender, GridViewRowEventArgs e)
		{
			if (e.Row.RowType == DataControlRowType.DataRow && e.Row.DataItem is KeyValuePair<string, string>)
			{
				KeyValuePair<string, string> pair = (KeyValuePair<string, string>)e.Row.DataItem;
				
				TextBox nameTextBox = e.Row.FindControl<TextBox>("UriParameterNameTextBox");
				DropDownList typeDropDownList = e.Row.FindControl<DropDownList>("UriParamterTypeDropDownList");

				// Each row's list is filled before its value is selected, because selecting needs
				// the items to exist.
				typeDropDownList.DataSource = Xml.Schemas.XsdUtil.GetBuiltInXmlSchemaObjectTypes();
				typeDropDownList.DataBind();

				nameTextBox.Text = pair.Key;
				typeDropDownList.TrySetSelectedValue(pair.Value);
			}
		}
	}
}
