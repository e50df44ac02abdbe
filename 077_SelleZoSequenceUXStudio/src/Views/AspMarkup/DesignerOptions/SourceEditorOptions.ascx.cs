/*
 * User control for the source editor settings. On first load it fills the checkboxes, font and
 * font size from the stored markup options, or from defaults when none are stored. SaveSettings
 * reads the controls back into a new FormDesignerMarkupOptions, stored under "MarkupOptions".
 * Auto-list-members is enabled only while completion is on, both on load and when the completion
 * box changes. The font list is filled on demand from the installed font families.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Globalization;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Services;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.UXStudio.DesignerOption;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.DesignerOptions
{
	public partial class SourceEditorOptions : SequenceUserControl
	{
		protected CheckBox HighlightCurrentLineCheckBox;
		protected CheckBox HighlightMatchingTagCheckBox;
		protected CheckBox ShowLineNumbersCheckBox;
		protected CheckBox InsertAttributeValuesQuotesWhenTypingCheckBox;
		protected CheckBox CompletionEnabledCheckBox;
		protected CheckBox AutoListMembersCheckBox;
		protected RadComboBox FontComboBox;
		protected RadComboBox FontSizeComboBox;

		public void SaveSettings()
		{
			DesignerOptionServiceBase dos = this.GetService<IDesignerOptionServiceWrapper>().GetFormDesigner();
			var options = new FormDesignerMarkupOptions();
			options.ShowLineNumbers = this.ShowLineNumbersCheckBox.Checked;
			options.InsertAttributeValueQuotesWhenTyping = this.InsertAttributeValuesQuotesWhenTypingCheckBox.Checked;
			options.AutoCompleteEnabled = this.CompletionEnabledCheckBox.Checked;
			options.AutoListMembers = this.AutoListMembersCheckBox.Checked;
			options.HighlightCurrentLine = this.HighlightCurrentLineCheckBox.Checked;
			options.HighlightMatchingTag = this.HighlightMatchingTagCheckBox.Checked;
			// The size list holds whole numbers from 6 to 30, which parse the same in any culture.
			options.FontSize = double.Parse(this.FontSizeComboBox.SelectedValue);
			// The font falls back from the chosen item, to the typed text, to the empty message.
			// SetOptions fills the empty message with the stored font, so leaving the box blank
			// keeps the previous font.
			if (!String.IsNullOrEmpty(this.FontComboBox.SelectedValue))
				options.Font = this.FontComboBox.SelectedValue;
			else if (!String.IsNullOrEmpty(this.FontComboBox.Text))
				options.Font = this.FontComboBox.Text;
			else
				options.Font = this.FontComboBox.EmptyMessage;
			dos.SetOptionValue("MarkupOptions", options);
		}


		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!this.IsPostBack)
			{
				FormDesignerOptions userSelection = this.GetService<IDesignerOptionServiceWrapper>().GetFormDesigner().DesignerOptions as FormDesignerOptions;
				this.SetOptions(userSelection.MarkupOptions ?? new FormDesignerMarkupOptions());
			}
		}

		private void SetOptions(FormDesignerMarkupOptions options)
		{
			this.ShowLineNumbersCheckBox.Checked = options.ShowLineNumbers;
			this.CompletionEnabledCheckBox.Checked = options.AutoCompleteEnabled;
			this.AutoListMembersCheckBox.Checked = options.AutoListMembers;
			this.InsertAttributeValuesQuotesWhenTypingCheckBox.Checked = options.InsertAttributeValueQuotesWhenTyping;
			this.AutoListMembersCheckBox.Enabled = this.CompletionEnabledCheckBox.Checked;
			this.HighlightCurrentLineCheckBox.Checked = options.HighlightCurrentLine;
			this.HighlightMatchingTagCheckBox.Checked = options.HighlightMatchingTag;
			this.FontComboBox.EmptyMessage = options.Font;
			// SetOptions runs only on first load, so this list is built once per page visit.
			for (int i = 6; i <= 30; i++)
				this.FontSizeComboBox.Items.Add(new RadComboBoxItem(i.ToString(CultureInfo.InvariantCulture), i.ToString(CultureInfo.InvariantCulture)));
			// A size outside the range, such as 5 or 32, leaves no item selected.
			if (options.FontSize >= 6 && 30 >= options.FontSize)
				this.FontSizeComboBox.SelectedValue = options.FontSize.ToString(CultureInfo.InvariantCulture);
		}

		protected void OnCompletionEnabledCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			this.AutoListMembersCheckBox.Enabled = this.CompletionEnabledCheckBox.Checked;
		}

		protected void FontComboBox_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
		{
			// Empty or null text lists every installed family. Otherwise the match is a
			// case-insensitive substring test, so typing 'ARI' keeps every family whose name
			// contains 'ari'.
			string text = (e.Text ?? string.Empty);
			foreach (FontFamily family in FontFamily.Families)
			{
				if (text.Length == 0 || CultureInfo.CurrentCulture.CompareInfo.IndexOf(family.Name, text, CompareOptions.IgnoreCase) != -1)
					this.FontComboBox.Items.Add(new RadComboBoxItem() { Text = family.Name, Value = family.Name });
			}
		}
	}
}
