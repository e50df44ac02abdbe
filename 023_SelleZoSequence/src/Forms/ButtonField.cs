/*
 * Button field that renders itself as designer HTML and takes its caption from its name until a
 * caption is set. OnCreated applies a 70 by 20 pixel default size, the Name setter fills Text, and
 * DisplayFieldDesignMode writes either a bare button or a positioned wrapper table before handing
 * the markup and flags to DisplayFieldGeneralInformation.
 */
using System;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a button input field.
	/// </summary>
	[FormFieldMetadata("{b4d0488d-e0ff-4d72-b935-c42d2a733973}", "btn")]
	[Serializable]
	public class ButtonField : LabelField
	{

		internal override string DefaultCssClass
		{
			get { return "clsButton"; }
		}
		protected override void OnCreated()
		{
			// Base initialisation runs first, so the default size assigned below replaces any size
			// it set.
			base.OnCreated();
			this.Style.Width = 70;
			this.Style.Height = 20;
		}
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
				// Text is filled only while it is null, so later renames keep the first caption:
				// setting Name to btn1 and then btn2 leaves Text as btn1.
				if (this.Text == null)
				{
					this.Text = value;
				}
			}
		}
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder result = new StringBuilder();
			// The multiple branch has no size or position. The single-form branch places the
			// wrapper table from Top, Left and ZIndex, prefixes its id with T and its cell id with
			// TL, and sizes the button itself.
			if (isMultiple)
			{
				//<input type="button" $fieldStyle$ id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd"
				result.AppendFormat("<input type=\"button\" $fieldStyle$ id=\"{0}\" name=\"{0}\"",
					this.Name);

				//value="##00581##" class="clsButton">
				result.AppendFormat(" value=\"{0}\" class=\"{1}\">",
					this.Text, this.Style.ClassName);
			}
			else
			{
				//<table  cellspacing="4" cellpadding="0" title="button" tag="013899a3-0a10-518d-6414-957e7ce53ab0"  id="T013899a3-0a10-518d-6414-957e7ce53ab0"  valign="top" class="FormCustomLabel" style="position:absolute;z-index:63;top:403px;left:632px;">
				result.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"button\" tag=\"{0}\"  id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormCustomLabel\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td id=\"TL{1}\" $customStyle$>",
					this.Id, this.Name, this.Style.ZIndex, this.Style.Top, this.Style.Left);

				//<input type="button" id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd"
				//value="##00581##" class="clsButton" style="width:91px;height:25px;z-index:63"/>
				//</td></tr></table>
				result.AppendFormat("<input type=\"button\" id=\"{0}\" name=\"{0}\" value=\"{1}\" class=\"{2}\" style=\"width:{3}px;height:{4}px;z-index:{5}\"></td></tr></table>",
					this.Name, this.Text, this.Style.ClassName, this.Style.Width, this.Style.Height, this.Style.ZIndex);
			}
			return DisplayFieldGeneralInformation(result.ToString(), isMultiple, isLtr);
		}
	}
}
