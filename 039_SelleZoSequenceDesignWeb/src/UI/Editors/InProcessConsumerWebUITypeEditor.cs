/*
 * Edits a property referring to an in-process service consumer through the consumer wizard dialog.
 * The cell's text box is always rendered read-only, so the value can only come from the wizard.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.InProcessServiceConsumers;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	public class InProcessConsumerWebUITypeEditor : WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new WsListenerPropertyGridItem(context);
		}

		class WsListenerPropertyGridItem : PropertyGridShowModalDialogItem
		{
			public WsListenerPropertyGridItem(ITypeDescriptorContext context)
				: base(context)
			{
			}

			protected override void OnPreRender(System.EventArgs e)
			{
				// No wizard is configured for read-only properties. For writable ones, the wizard
				// is pointed at the value control's client ID and its postback is kept.
				if (!IsPropertyReadOnly)
				{
					Options = new InProcessConsumersWizardOptions(this);
					Options.ClientValueControl = Value?.ClientID;
					Options.CancelPostBack = false;
				}

				base.OnPreRender(e);
			}

			public override void RenderControl(HtmlTextWriter writer)
			{
				if (Value is TextBox)
					((TextBox)Value).ReadOnly = true;

				base.RenderControl(writer);
			}
		}
	}
}
