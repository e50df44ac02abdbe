/*
 * Date field stored as a DateTime column of size 8 and drawn as a text box beside a calendar
 * image. ConvertEmptyStringToNull is pinned to true, and OnCreated overwrites the column type and
 * size set by the base.
 */
using System;
using System.Data;
using System.Text;
using SelleZo.Sequence;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a Date input field.
	/// </summary>
	[FormFieldMetadata("{a909e5c6-4b09-4843-b06d-3892028d8b77}", "date")]
	[Serializable]
	public class DateField : TextField
	{
		protected const int DateFieldSize = 8;

		/// <summary>
		/// Always true, and the setter is ignored. InputFieldInstance.GetValue receives this flag
		/// on load, save and default, but only consults it when the target type is string.
		/// </summary>
		public override bool ConvertEmptyStringToNull
		{
			get { return true; }
			set { /*do nothing*/ }
		}

		internal override string DefaultCssClass
		{
			get { return "FormTxt"; }
		}

		protected override void OnCreated()
		{
			base.OnCreated();

			// Assigned after base.OnCreated, so these replace the base's column settings.
			base.DbFieldType = DbType.DateTime;
			base.DbFieldSize = DateFieldSize;
		}

		/// <summary>
		/// In the single-form branch the text box is 23 pixels narrower than Style.Width, leaving
		/// room for the 22 pixel calendar image in the next cell. For example, a width of 179 gives
		/// a 156 pixel box.
		/// </summary>
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder result = new StringBuilder();
			// The multiple branch has no width, height or position, writes $fieldStyle$ twice and
			// uses a fixed 24 by 22 calendar image.
			if (isMultiple)
			{
				//<input type="text" class="FormTxt" $fieldStyle$
				result.AppendFormat("<input type=\"text\" class=\"{0}\" $fieldStyle$",
					this.Style.ClassName
					);
				//id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd" $fieldStyle$  >
				result.AppendFormat(" id=\"{0}\" name=\"{0}\" $fieldStyle$  >",
					this.Name);
				//</td><td><img src="images/show-calendar.gif" align="absMiddle" width="24" height="22" border="0">
				result.Append("</td><td><img src=\"images/show-calendar.gif\" align=\"absMiddle\" width=\"24\" height=\"22\" border=\"0\">");
			}
			else
			{
				//<Table $direction$ cellspacing="4" cellpadding="0" title="date" tag="40288763-77c7-483e-81d4-e4dfcb6a05bd" id="T40288763-77c7-483e-81d4-e4dfcb6a05bd" $customMethod$ valign="top" class="FormTable" style="position:absolute;z-index:62;top:85px;left:459px;">
				result.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"date\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td>",
					this.Id, this.Name, this.Style.ZIndex, this.Style.Top, this.Style.Left);

				//<input type="text" style="width:156px;height:25px;z-index:62;" id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd" class="FormTxt"
				result.AppendFormat("<input type=\"text\" style=\"width:{0}px;height:{1}px;z-index:{2};\" id=\"{3}\" name=\"{3}\" class=\"{4}\"",
					this.Style.Width - 23, this.Style.Height, this.Style.ZIndex, this.Name, this.Style.ClassName);

				//" $fieldStyle$ >
				result.Append(" $fieldStyle$ >");

				//</td><td><img src="images/show-calendar.gif"  width="22" height="19" border="0" style="Z-INDEX: 62">
				result.AppendFormat("</td><td><img src=\"images/show-calendar.gif\" class=\"ClsDateImg\"  width=\"22\" height=\"19\" border=\"0\" style=\"z-index:{0}\">", this.Style.ZIndex);
			
				//</td></tr></table>
				result.Append("</td></tr></table>");
			}
			
			return DisplayFieldGeneralInformation(result.ToString(), isMultiple, isLtr);
		}
	}
}
