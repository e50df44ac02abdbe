/*
 * Builds the property grid control for an activity's one-click action. It is a checkbox item whose
 * checkbox is moved into a two-cell table beside a "..." button. WrapControl runs after the base
 * has built either the read-only or the edit control. In OnPreRender the button gets a script that
 * opens the configuration window when the activity has a one-click action extension with an action
 * set, and is disabled otherwise.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
	/// <summary>
	/// Represents the web based user interface type editor used to configure the one click action of an activity.
	/// </summary>
	public class ActivityOneClickActionWebUITypeEditor : SelleZo.Sequence.Design.Web.WebUITypeEditor
	{
		public override object CreateValueControl(ITypeDescriptorContext context)
		{
			return new ActivityOneClickActionPropertyGridCheckBoxItem(context);
		}

		private class ActivityOneClickActionPropertyGridCheckBoxItem : PropertyGridCheckBoxItem
		{
			/// <summary>
			/// Created in WrapControl. OnPreRender calls EnsureChildControls so that it exists
			/// before its attributes are set.
			/// </summary>
			private HtmlInputButton openWizardButton;

			public ActivityOneClickActionPropertyGridCheckBoxItem(ITypeDescriptorContext context) : base(context) { }

			protected override void CreateReadOnlyControl(Control container)
			{
				base.CreateReadOnlyControl(container);
				WrapControl(container);
			}
			protected override void CreateEditControl(Control container)
			{
				base.CreateEditControl(container);
				WrapControl(container);
			}
			private void WrapControl(Control container)
			{
				HtmlTable table = new HtmlTable();
				table.Rows.Add(new HtmlTableRow());
				table.Rows[0].Cells.Add(new HtmlTableCell());
				table.Rows[0].Cells.Add(new HtmlTableCell());
				// The checkbox is taken out of the container and put in the left cell of the
				// table, which is appended to the container.
				container.Controls.Remove(CheckBox);
				container.Controls.Add(table);
				table.Rows[0].Cells[0].Controls.Add(CheckBox);
				openWizardButton = new HtmlInputButton();
				openWizardButton.Attributes.Add("value", "...");
				Label label = new Label();
				// The button sits inside a label so the openWindowButton class and the 10px left
				// margin apply around it.
				label.Controls.Add(openWizardButton);
				table.Rows[0].Cells[1].Controls.Add(label);
				label.CssClass = "openWindowButton";
				label.Style.Add(HtmlTextWriterStyle.MarginLeft, "10px");
			}

			protected override void OnPreRender(EventArgs e)
			{
				EnsureChildControls();

				var extension = ((Activity)Instance).Extensions.Find<IActivityOneClickActionExtension>();
				if (extension == null || extension.OneClickAction == null)
				{
					// Each branch removes the attribute that the other branch adds, so the button
					// never carries both onclick and disabled.
					openWizardButton.Attributes.Remove("onclick");
					openWizardButton.Attributes.Add("disabled", "disabled");
				}
				else
				{
					openWizardButton.Attributes.Remove("disabled");
					ActivityOneClickActionOpenWindowOptions options = new ActivityOneClickActionOpenWindowOptions((Activity)Instance, this);
					// The opening script comes from GetOpenWindowReference, using options built
					// for this activity and this control.
					openWizardButton.Attributes.Add("onclick", Page.ClientScript.GetOpenWindowReference(options));
				}
				base.OnPreRender(e);
			}
		}
	}
}
