/*
 * Combo box field rendered in design mode as a disabled select holding one empty option with value
 * 0. Its default CSS class depends on whether the owning form is a multiple-row form, and the
 * markup goes on to DisplayFieldGeneralInformation.
 */
using System;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Descriptors;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a ComboBox input field.
	/// </summary>
	[FormFieldMetadata("{b5ec4e1a-3064-4238-a28f-06ee90c6f1c3}", "cmb")]
	[Serializable]
	public class ComboBoxField : FilteredListField
	{
		internal override string DefaultCssClass
		{
			get
			{
				// A field with no Form yet gets FormCombo, the same class as a field on a single
				// form.
				if(Form != null && Form.IsMultiple)
				{
					return "FormComboCont";
				}

				return "FormCombo";
			}
		}

		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder result = new StringBuilder();
			// The multiple branch emits an unsized, readonly and disabled select. The single-form
			// branch wraps a disabled select, sized from Width and Height, in an absolutely
			// positioned table with cell spacing 5.
			if (isMultiple)
			{
				//<select readonly disabled $fieldStyle$ id="[##fieldName##]e" name="[##fieldName##]e" class="FormComboCont"
				result.AppendFormat("<select readonly disabled $fieldStyle$ id=\"{0}\" name=\"{0}\" class=\"{1}\">",
					this.Name, this.Style.ClassName);
				//<option  value="0"></option></select>
				result.Append("<option  value=\"0\"></option></select>");
			}
			else
			{
				//<table $direction$ cellspacing="5" cellpadding="0" title="combobox" tag="40288763-77c7-483e-81d4-e4dfcb6a05bd" id="T40288763-77c7-483e-81d4-e4dfcb6a05bd" $customMethod$ valign="top" class="FormTable" style="paddingBottom:0px;position:absolute;z-index:63;top:205px;left:261px;">
				result.AppendFormat("<table $direction$ cellspacing=\"5\" cellpadding=\"0\" title=\"combobox\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\"" +
					" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td>",
					this.Id, this.Name, this.Style.ZIndex, this.Style.Top, this.Style.Left);
				//<tr><td><select $fieldStyle$ id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd" class="FormCombo" style="width:88px;height:25px">
				result.AppendFormat("<select disabled style=\"width:{0}px;height:{1}px;z-index:{2}\" $fieldStyle$ id=\"{3}\" name=\"{3}\" class=\"{4}\">",
					this.Style.Width, this.Style.Height, this.Style.ZIndex, this.Name, this.Style.ClassName);
				//<option  value="0"></option>
				result.Append("<option  value=\"0\"></option>");
				// Closes the select, then the row and cell opened at the end of the wrapper
				// table's opening markup.
				result.Append("</select></td></tr></table>");
			}
				return DisplayFieldGeneralInformation(result.ToString(), isMultiple, isLtr);
		}
	}
}
