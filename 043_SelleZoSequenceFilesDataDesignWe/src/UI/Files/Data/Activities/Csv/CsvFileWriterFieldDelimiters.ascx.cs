/*
 * Web user control for choosing one CSV field delimiter from a radio list, with a free-text value
 * for the Other choice. Its enabled state lives in ViewState. While the control is disabled,
 * Delimiters reads as an empty list, ignores writes, and the server validator passes. Before each
 * render, the Other text box is enabled only while Other is selected and is cleared otherwise.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Extensions;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Files.Data.Csv;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.Csv
{

	public partial class CsvFileWriterFieldDelimiters : SequenceUserControl
	{
		protected Panel FileDelimitersPanel;
		protected Label FieldDelimitersLabes;
		protected RadioButtonList DelimitersRadioButtonList;
		protected TextBox OtherDelimiterTextBox;
		protected CustomValidator DelimitersRequiredValidator;

		public bool Enabled
		{
			get
			{
				return ViewState.Get<bool>("Enabled");
			}
			set
			{
				// Only a change from disabled to enabled resets the selection to the first radio
				// item, so setting true again keeps the user's current choice.
				if (!this.Enabled & value)
				{
					this.DelimitersRadioButtonList.SelectedIndex = 0;
				}

				this.FileDelimitersPanel.Enabled = value;
				ViewState.Set("Enabled", value);
			}
		}

		public List<CsvFieldDelimiter> Delimiters
		{
			get
			{
				if (!this.Enabled)
				{ return new List<CsvFieldDelimiter>(); }

				return this.GetSelectedDelimiters();
			}
			set
			{
				if (!this.Enabled)
				{ return; }

				this.SetDelimiters(value);
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			this.UpdateOtherDelimiterRadioButton();
		}

		protected void OnDelimitersRequiredValidatorServerValidate(object source, ServerValidateEventArgs args)
		{
			if (!this.Enabled)
			{
				args.IsValid = true;
				return;
			}

			// The control starts invalid: some item must be selected, and if that item is Other,
			// the text box must also be non-empty.
			args.IsValid = false;
			if (!string.IsNullOrWhiteSpace(this.DelimitersRadioButtonList.SelectedValue))
			{
				if (this.DelimitersRadioButtonList.SelectedValue == CsvFieldDelimiterType.Other.ToString())
				{
					if (!String.IsNullOrEmpty(this.OtherDelimiterTextBox.Text))
					{
						args.IsValid = true;
					}
				}
				else
				{
					args.IsValid = true;
				}
			}
		}

		protected void OnOtherDelimiterRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			this.UpdateOtherDelimiterRadioButton();
		}

		/// <summary>
		/// Each of the first five entries overwrites the selection in turn, so the last one
		/// processed wins. For example, [Tab, Semicolon] leaves Semicolon selected. Entries past
		/// the fifth are ignored, and an empty list falls back to Comma.
		/// </summary>
		void SetDelimiters(List<CsvFieldDelimiter> value)
		{
			for (int i = 0; i < value.Count && i < 5; i++)
			{
				this.DelimitersRadioButtonList.SelectedValue = value[i].Type.ToString();
				if (value[i].Type == CsvFieldDelimiterType.Other)
				{
					this.OtherDelimiterTextBox.Text = value[i].Value;
				}
			}

			if (value.Count == 0)
			{
				this.DelimitersRadioButtonList.SelectedValue = CsvFieldDelimiterType.Comma.ToString();
			}
		}

		List<CsvFieldDelimiter> GetSelectedDelimiters()
		{
			string selectedValue = this.DelimitersRadioButtonList.SelectedValue;
			if (selectedValue == CsvFieldDelimiterType.Other.ToString())
			{
				// Custom delimiter text is cut to at most 10 characters, so "abcdefghijkl" becomes
				// "abcdefghij".
				return new List<CsvFieldDelimiter>() { new CsvFieldDelimiter(this.OtherDelimiterTextBox.Text.Substring(0, this.OtherDelimiterTextBox.Text.Length < 10 ? this.OtherDelimiterTextBox.Text.Length : 10)) };
			}

			CsvFieldDelimiterType delimiter;
			if (Enum.TryParse(this.DelimitersRadioButtonList.SelectedValue, out delimiter))
			{
				return new List<CsvFieldDelimiter>() { new CsvFieldDelimiter(delimiter) };
			}

			// Reached when nothing is selected or the value names no CsvFieldDelimiterType, so the
			// caller gets an empty list.
			return new List<CsvFieldDelimiter>();
		}

		void UpdateOtherDelimiterRadioButton()
		{
			if (this.DelimitersRadioButtonList.SelectedValue == CsvFieldDelimiterType.Other.ToString())
			{
				this.OtherDelimiterTextBox.Enabled = true;
				return;
			}

			this.OtherDelimiterTextBox.Enabled = false;
			// Because the text is cleared here, a custom value is lost once any other item is
			// selected and the page renders.
			this.OtherDelimiterTextBox.Text = string.Empty;
		}
	}
}
