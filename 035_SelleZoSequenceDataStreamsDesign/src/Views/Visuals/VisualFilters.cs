/*
 * Mounts the filters editor that fits the query currently selected in the editor.
 * TryGetActiveFiltersControl looks the query up by name and picks the service-filter editor for a
 * parameterizable query and the table-filter editor for any other. OnLoad then loads that user
 * control and adds it to the placeholder of the matching name. Before render, the designer
 * formatting script is included on the page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Drawing;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Controls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualFilters : VisualComponentDesigner
	{
		#region HTML Mappings
		protected PlaceHolder VisualServiceFiltersEditorPlaceHolder;
		protected PlaceHolder VisualTableFiltersEditorPlaceHolder; 
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			string name;
			if (TryGetActiveFiltersControl(out name))
			{
				// The chosen name serves twice: with ".ascx" it is the control's path, and with
				// "PlaceHolder" it is the ID of one of the two mapped placeholders, so the two
				// names must stay in step.
				var filterControl = LoadControl(name + ".ascx");
				var placeholder = FindControl(name + "PlaceHolder");
				placeholder.Controls.Add(filterControl);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			ScriptManager.RegisterClientScriptInclude(
				this.Page,
				typeof(Page),
				"designerformatjs",
				UrlUtility.GetFingerprint(Page.ResolveUrl("~/Web/UI/Analytics/Resources/JavaScript/designer.format.min.js")));
		}

		private bool TryGetActiveFiltersControl(out string name)
		{
			var selectedQuery = Helper.GetSelectedQuery(Editor.SelectedQueryName);

			if (selectedQuery == null)
			{
				name = null;
				return false;
			}

			name = selectedQuery.IsParameterizable ? "VisualServiceFiltersEditor" : "VisualTableFiltersEditor";

			return true;
		}
	}
}
