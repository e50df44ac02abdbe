/*
 * Lets a workflow's icon be picked in a fixed-size, centred modal icon-picker dialog opened for
 * that workflow's id. The grid cell itself is read-only text showing the icon held by the
 * workflow's UI extension.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class IconWebUITypeEditor : WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new IconPropertyGridItem(context);
		}

		class IconPropertyGridItem : PropertyGridShowModalDialogItem
		{
			Workflow workflow;

			public IconPropertyGridItem(ITypeDescriptorContext context)
				: base(context)
			{
				ShowModalDialogOptions options = new ShowModalDialogOptions(this);
				// The workflow is captured at construction because both the dialog URL and
				// GetValueText need it.
				this.workflow = (Workflow)context.Instance;
				options.Url = "~/Web/UI/Common/Pages/IconPicker.aspx?workflowId=" + this.workflow.Id;
				options.Center = true;
				options.Width = Unit.Pixel(525);
				options.Height = Unit.Pixel(540);
				options.CancelPostBack = false;
				this.Options = options;
			}

			protected override void CreateEditControl(Control container)
			{
				// The edit control is swapped for the read-only one, so the icon can only change
				// through the dialog.
				base.CreateReadOnlyControl(container);
			}

			protected override string GetValueText()
			{
				return this.workflow.Extensions.Find<WorkflowUIExtension>().Icon;
			}
		}
	}
}
