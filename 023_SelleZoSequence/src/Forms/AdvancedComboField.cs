using System;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Descriptors;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents an advancedcombo input field.
	/// </summary>
	[FormFieldMetadata("{26b252bc-321f-4393-875f-6d4043b2a80f}", "cmb")]
	[Serializable]
	public class AdvancedComboField : FilteredListField
	{
		internal override string DefaultCssClass
		{
			get
			{
				return "FormTxt";
			}
		}
		/// <summary>
		/// Multiple mode writes a text box, an arrow button, a hidden list table and a hidden
		/// input. Single mode writes an absolutely positioned table. $...$ tokens are left for
		/// DisplayFieldGeneralInformation to replace.
		/// </summary>
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder result = new StringBuilder();
			if (isMultiple)
			{
				//<input type="text" id=\"textbox69\" style="width:177px;" class="FormCombo">
				result.AppendFormat("<input type=\"text\" id=\"textbox{0}\" style=\"width:{1}px;\" class=\"{2}\">",
					this.Name, this.Style.Width, this.Style.ClassName);
				//	</td><td><div id="Browse69" class="clsArrowBtnCont"></div><br>
				result.AppendFormat("</td><td><div id=\"Browse{0}\" class=\"clsArrowBtnCont\"></div><br>", this.Name);
				//<table border="0" style="z-index:10;display:none;position:absolute;" name="WrapTable69" id="WrapTable69"><tr><td>
				result.AppendFormat("<table border=\"0\" style=\"z-index:10;display:none;position:absolute;\" name=\"WrapTable{0}\" id=\"WrapTable{0}\">", this.Name);
				//<select $fieldStyle$ id="listbox69" name="listbox69" class="FormCombo" style="width:216px;" size="10">
				result.AppendFormat("<tr><td><select $fieldStyle$ id=\"listbox{0}\" name=\"listbox{0}\" class=\"FormCombo\" style=\"width:216px;\" size=\"10\">", this.Name);
				//$rowSource$ 	</select></td></tr></table>
				result.Append("$rowSource$ </select></td></tr></table>");
				//		<input type="hidden" id="txt69" name="txt69">
				result.AppendFormat("<input type=\"hidden\" id=\"txt{0}\" name=\"txt{0}\">", this.Name); 
			}
			else
			{
				//<TABLE $direction$ cellSpacing="4" cellPadding="0" title="advanced combo box"
				//tag="{0}" id="T40288763-77c7-483e-81d4-e4dfcb6a05bd" $customMethod$ vAlign="top" class="FormTable" style="
				// POSITION: absolute; Z-INDEX: 61; TOP: 124px; LEFT: 411px">
				result.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"advanced combo box\" tag=\"{0}\"  id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td>",
					this.Id, this.Name, this.Style.ZIndex, this.Style.Top, this.Style.Left);
				//<input type="text" style="width:157px;height:20px;z-index:61;"
				//id="textbox40288763-77c7-483e-81d4-e4dfcb6a05bd" name="textbox40288763-77c7-483e-81d4-e4dfcb6a05bd" class="FormTxt"
				result.AppendFormat("<input type=\"text\" style=\"width:{0}px;height:{1}px;z-index:{2};\" id=\"textbox{3}\" name=\"textbox{3}\" class=\"{4}\"",
					this.Style.Width - 15, this.Style.Height, this.Style.ZIndex, this.Name, this.Style.ClassName);
				
				// This writes an extra quote character after the class attribute.
				result.AppendFormat("\" $fieldStyle$ >");
				//</td><td><div id="Browse24c6e448-d4b5-4c57-b6cc-7cee7f8e9f39" class="clsArrowBtn" style="z-index:61"></div></td></tr></table>
				result.AppendFormat("</td><td><div id=\"Browse{0}\" class=\"clsArrowBtn\" style=\"z-index:{1}\"></div></td></tr></table>", this.Name, this.Style.ZIndex);

			}
			return DisplayFieldGeneralInformation(result.ToString(), isMultiple, isLtr);
		}
	}
}
