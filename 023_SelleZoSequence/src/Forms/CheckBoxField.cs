/*
 * Checkbox field whose column is fixed as a Boolean of size 1 and which renders a checkbox in
 * design mode. The DbFieldType and DbFieldSize setters discard what they are given, OnCreated
 * narrows the width to 20 pixels, and CreateInstance hands runtime values to
 * CheckBoxFieldInstance.
 */
using System;
using System.Data;
using System.Text;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Forms
{
	/// <summary>
	/// Represents a CheckBox input field.
	/// </summary>
	[FormFieldMetadata("{ad2d7436-0c04-45a5-aa97-fef42c152052}", "chk")]
	[Serializable]
	public class CheckBoxField : TextField
	{
		#region consts

		protected const int CheckBoxDbFieldSize = 1;

		#endregion
		#region constructors

		/// <summary>
		/// Creates a new instance of <see cref="CheckBoxField"/> class.
		/// </summary>
		public CheckBoxField()
		{
		}

		#endregion
		#region props

		/// <summary>
		/// The setter is empty, so assigning any type leaves the column Boolean.
		/// </summary>
		public override DbType DbFieldType
		{
			get
			{
				return DbType.Boolean;
			}
			set
			{
			}
		}

		/// <summary>
		/// Always reports CheckBoxDbFieldSize; assigned sizes are discarded.
		/// </summary>
		public override int? DbFieldSize
		{
			get
			{
				return CheckBoxDbFieldSize;
			}
			set
			{
			}
		}

		internal override string DefaultCssClass
		{
			get
			{
				return "FormChk";
			}
		}

		#endregion

		#region methods

		protected override void OnCreated()
		{
			base.OnCreated();

			// Set after base initialisation, so it replaces any width assigned there.
			this.Style.Width = 20;
		}

		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder result = new StringBuilder();

			// Multiple-row markup is a checkbox followed by a second input with the same id and
			// name, hidden by display:none and holding value 0. The single-form branch instead
			// puts Width and Height on the wrapper table and gives the checkbox only a z-index.
			if (isMultiple)
			{
				//<input type="checkbox" id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd"
				result.AppendFormat("<input type=\"checkbox\" id=\"{0}\" name=\"{0}\" class=\"{1}\"",
					this.Name, this.Style.ClassName);
				result.Append(" $fieldStyle$ >");

				//<input  style="display:none;" id="90" name="90" value="0">
				result.AppendFormat("<input  style=\"display:none;\" id=\"{0}\" name=\"{0}\"",
					this.Name);
				result.Append(" value=\"0\">");
			}
			else
			{
				//<Table  cellspacing="4" cellpadding="0" title="TextBox" tag="40288763-77c7-483e-81d4-e4dfcb6a05bd" id="T40288763-77c7-483e-81d4-e4dfcb6a05bd" valign="top" class="FormTable" style="width:91px;height:25px;position:absolute;z-index:63;top:280px;left:371px;">
				result.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"checkbox\" tag=\"{0}\" id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\"" +
					" style=\"width:{2}px;height:{3}px;position:absolute;z-index:{4};top:{5}px;left:{6}px;\">",
					this.Id, this.Name, this.Style.Width, this.Style.Height, this.Style.ZIndex, this.Style.Top,
					this.Style.Left);
				//<tr><td><input type="checkbox" id="40288763-77c7-483e-81d4-e4dfcb6a05bd" name="40288763-77c7-483e-81d4-e4dfcb6a05bd" style="z-index:1" class="FormTxt" $fieldStyle$ ></td></tr></table>
				result.AppendFormat("<tr><td><input type=\"checkbox\" id=\"{0}\" name=\"{0}\" style=\"z-index:{1}\" class=\"{2}\"",
					this.Name, this.Style.ZIndex, this.Style.ClassName);
				result.Append(" $fieldStyle$ ></td></tr></table>");
			}
			// The $direction$, $customMethod$ and $fieldStyle$ tokens stay literal in the markup
			// passed on here.
			return DisplayFieldGeneralInformation(result.ToString(), isMultiple, isLtr);
		}

		public override InputFieldInstance CreateInstance()
		{
			return new CheckBoxFieldInstance(this);
		}

		#endregion
	}
}
