/*
 * Defines a combo-box form field whose list data comes from a method data source. The DataSource
 * setter checks the type of each assigned definition, and CreateFieldSource supplies a new
 * MethodDataSourceDefinition. DisplayFieldDesignMode builds the designer HTML from the field's
 * Name, Id and Style values. It leaves $fieldStyle$, $rowSource$, $direction$ and $customMethod$
 * in the string as placeholders, and the finished string goes to DisplayFieldGeneralInformation.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Security;



namespace SelleZo.Sequence.Forms {
	[Serializable]
	[DeploymentActions(CanBeSelectedForImport = true)]
	[FormFieldMetadata("{eb7ff6be-f180-4ca9-99b0-726b99ecd37b}", "cmb")]
	public class DynamicMethodComboField : ListField {

		public DynamicMethodComboField()
			: base() { }

		#region Public Properties

		public override IDataSourceDefinition DataSource {
			get {
				return base.DataSource;
			}
			set {
				// The type check runs before the base setter, so base.DataSource only receives a
				// value that has passed it.
				Guard.ArgumentIsOfType("value", typeof(MethodDataSourceDefinition), value);
				base.DataSource = value;
			}
		}

		internal override string DefaultCssClass {
			get {
				return "FormTxt";
			}
		}

		#endregion

		#region Public Methods

		protected override IDataSourceDefinition CreateFieldSource() {
			return new MethodDataSourceDefinition();
		}

		/// <summary>
		/// Displays the field on the design process form.
		/// </summary>
		/// <param name="isMultiple"></param>
		/// <returns></returns>
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr) {
			StringBuilder sb = new StringBuilder();
			// Multiple mode emits a text box, a browse div in the next cell, a hidden absolutely
			// positioned 10-row list 216px wide, and a hidden txt-prefixed input. Unlike single
			// mode, it uses no Top, Left or ZIndex from Style.
			if (isMultiple) {
				sb.AppendFormat("<input type=\"text\" id=\"textbox{0}\" style=\"width:{1}px;\" class=\"{2}\">", Name, Style.Width, Style.ClassName);
				sb.AppendFormat("</td><td><div id=\"Browse{0}\" class=\"clsArrowBtnCont\"></div><br>", Name);
				sb.AppendFormat("<table border=\"0\" style=\"z-index:10;display:none;position:absolute;\" name=\"WrapTable{0}\" id=\"WrapTable{0}\">", Name);
				sb.AppendFormat("<tr><td><select class=\"FormCombo\" $fieldStyle$ id=\"listbox{0}\" name=\"listbox{0}\" style=\"width:216px;\" size=\"10\">", Name);
				sb.Append("$rowSource$ </select></td></tr></table>");
				sb.AppendFormat("<input type=\"hidden\" id=\"txt{0}\" name=\"txt{0}\">", Name);
			}
			else {
				// Single mode wraps the field in a table placed absolutely at Style.Top and
				// Style.Left, with Style.ZIndex, so it appears where it was laid out.
				sb.AppendFormat("<table $direction$ cellspacing=\"4\" cellpadding=\"0\" title=\"method call combo box\" tag=\"{0}\"  id=\"T{1}\" $customMethod$ valign=\"top\" class=\"FormTable\" style=\"position:absolute;z-index:{2};top:{3}px;left:{4}px;\"><tr><td>", Id, Name, Style.ZIndex, Style.Top, Style.Left);
				// The text box is 15px narrower than the field so the arrow cell fits beside it: a
				// Style.Width of 200 gives 185px.
				sb.AppendFormat("<input type=\"text\" style=\"width:{0}px;height:{1}px;z-index:{2};\" id=\"textbox{3}\" name=\"textbox{3}\" class=\"{4}\"", Style.Width - 15, Style.Height, Style.ZIndex, Name, Style.ClassName);
				sb.AppendFormat("\" $fieldStyle$ ></td><td><div id=\"Browse{0}\" class=\"clsArrowBtn\" style=\"z-index:{1}\"></div></td></tr></table>", Name, Style.ZIndex);
			}
			return DisplayFieldGeneralInformation(sb.ToString(), isMultiple, isLtr);
		}

		#endregion
	}
}
