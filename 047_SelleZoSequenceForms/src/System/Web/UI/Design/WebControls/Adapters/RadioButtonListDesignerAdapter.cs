/*
 * Extends the shared list-control adapter for radio button lists by also marking TextAlign and
 * RepeatDirection as basic properties, each with a spaced label. A provider creates this adapter
 * for each control.
 */
using System.Collections.Generic;
using System.Collections;

using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Adapters;

namespace System.Web.UI.Design.WebControls.Adapters
{
	public class RadioButtonListDesignerAdapter : ListControlDesignerAdapter
	{
		public RadioButtonListDesignerAdapter(Web.UI.Control control, IFormElement element, DesignerRegionAdapter regionAdapter) : base(control, element, regionAdapter)
		{
		}

		protected override void FilterBasicProperties(IDictionary properties)
		{
			// Runs the base first, so the list-control basics (Enabled, TabIndex, ToolTip,
			// Visible) are kept.
			base.FilterBasicProperties(properties);
			MarkAsBasicUIProperty("TextAlign", "Text Align", properties);
			MarkAsBasicUIProperty("RepeatDirection", "Repeat Direction", properties);
		}
	}

	public class RadioButtonListDesignerAdapterProvider : FormElementDesignerProvider
	{
		public RadioButtonListDesignerAdapterProvider()
		{
		}

		public override FormElementDesigner CreateFormElementDesigner(System.ComponentModel.Design.IDesignerHost designerHost, Web.UI.Control control, IFormElement element, DesignerRegionAdapter parentRegionAdapter)
		{
			return new RadioButtonListDesignerAdapter(control, element, parentRegionAdapter);
		}
	}
}
