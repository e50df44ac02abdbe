/*
 * Edits the format of a grid visual, which offers only the advanced editor. On first load the
 * formatter's AdvancedFormat is copied into FormatterState. SaveTo copies it back to the
 * formatter. Format builds a JSON object holding an empty "columns" array and passes it through
 * MergeAdvancedFormat.
 */
#region

using Newtonsoft.Json.Linq;
using System;
using System.Web.UI.WebControls;

#endregion

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
	public class VisualFormatGrid : VisualFormatEditorBase
	{
		protected Panel AdvancedFormatterPanel;
		protected VisualFormatAdvanced AdvancedFormatControl;
		protected VisualPreviewView VisualPreview;

		/// <summary>
		/// Fixed at true, so OnPreRender always shows the advanced panel and this editor has no
		/// basic mode.
		/// </summary>
		protected override bool AdvancedOptions
		{
			get
			{
				return true;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!Initialized)
			{
				FormatterState.Set("AdvancedFormat", Formatter.AdvancedFormat);
				Initialized = true;
			}

			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			AdvancedFormatterPanel.Visible = AdvancedOptions;
			base.OnPreRender(e);
		}

		public override void SaveTo(Visual visual)
		{
			Formatter.AdvancedFormat = FormatterState["AdvancedFormat"];
		}

		protected override string Format
		{
			get
			{
				// The empty "columns" array is the base object that MergeAdvancedFormat combines
				// with the advanced format before it is serialized.
				var jso = new JObject(new JProperty("columns", new object[] { }));
				jso = MergeAdvancedFormat(jso);

				return jso.ToString();
			}
		}

		private GridFormatter Formatter
		{
			get
			{
				return (GridFormatter)((IVisualComponent)Component).Formatter;
			}
		}
	}
}
