/*
 * Shows a workflow's display field in the property grid and edits it through a modal dialog page
 * opened for the workflow's id. The cell text comes from the display field's value. SetValue is
 * left empty, so the grid never writes the posted text back onto the workflow.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class DisplayFieldWebUITypeEditor : WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new DisplayFieldPropertyGridItem(context);
		}

		#region DisplayFieldPropertyGridWindowOpenItem
		class DisplayFieldPropertyGridItem : PropertyGridShowModalDialogItem
		{
			public DisplayFieldPropertyGridItem(ITypeDescriptorContext context)
				: base(context)
			{
				
			}

			protected override void OnPreRender(System.EventArgs e)
			{
				ShowModalDialogOptions options = new ShowModalDialogOptions(this);
				// Instance must be a Workflow. The options are rebuilt on every prerender, so the
				// URL always carries the current workflow id.
				Workflow workflow = (Workflow)Instance;
				options.Url = "~/modules/workflow/wizard/StepSetDisplay.aspx?workflowId=" + workflow.Id;
				options.Center = true;
				options.ShowStatusBar = false;
				options.Scrollable = false;
				options.Resizable = false;
				options.Width = Unit.Pixel(750);
				options.Height = Unit.Pixel(580);
				options.CancelPostBack = false;
				options.ClientValueControl = Value?.ClientID;
				Options = options;
				base.OnPreRender(e);
			}

			protected override string GetValueText()
			{
				// Returns null rather than an empty string when no display field or no field value
				// is set.
				Workflow workflow = (Workflow)this.Instance;
				if (workflow.DisplayField != null
					&& workflow.DisplayField.FieldValue != null)
				{
					return workflow.DisplayField.FieldValue.ToString();
				}
				return null;
			}

			protected override void SetValue(object value)
			{
				// Everything is already assign.
			}
		}
		#endregion
	}
}
