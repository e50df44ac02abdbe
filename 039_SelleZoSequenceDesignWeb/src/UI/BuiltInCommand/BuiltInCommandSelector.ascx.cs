/*
 * Shows command categories in a drop-down and the commands of one category in a list box, and
 * reports the user's choices to the editor passed in through Initialize. The view only fills,
 * reads and labels its controls; deciding which commands to list is left to that editor.
 * Initialize must run before either selection event fires, because both handlers call the editor
 * without a null check.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Design.Web.UI.BuiltInCommand
{
	public partial class BuiltInCommandSelector : ActivityDesignerView, IBuiltInCommandSelectorView
	{
		#region Instance Field(s)
		private IBuiltInCommandActivityEditor activityEditor;
		#endregion

		#region Instance Propert(y/ies)
		public String SelectedCategory
		{
			get { return CommandCategoriesDropDownList.SelectedValue; }
			set { CommandCategoriesDropDownList.TrySetSelectedValue(value); }
		}

		public String SelectedCommandName
		{
			// Gives null when the list is empty or nothing is selected, and otherwise the item's
			// display text rather than its full name value.
			get { return ((CommandsListBox.Items.Count > 0) && (CommandsListBox.SelectedItem != null)) ? CommandsListBox.SelectedItem.Text : null; }
		}

		public String SelectedCommandFullName
		{
			get { return CommandsListBox.SelectedValue; }
			set
			{
				// The name label is updated only when the value matches an item, so an unknown
				// name leaves the previous label text in place.
				if(CommandsListBox.TrySetSelectedValue(value))
				{
					CommandNameLabel.Text = CommandsListBox.SelectedItem.Text;
					CommandNameHeaderLabel.Visible = true;
				}
			}
		}

		public String SelectedCommandDescription
		{
			set
			{
				// The header is shown even when the description is empty.
				CommandDescriptionHeaderLabel.Visible = true;
				CommandDescriptionLabel.Text = value;
			}
		}
		#endregion

		#region Instance Method(s)
		public void PopulateCommands(IEnumerable< BuiltInCommandDefinition > definitions)
		{
			Guard.ArgumentNotNull("definitions", definitions);

			// The labels are cleared so a previous command's name and description do not stay on
			// screen, though the name header keeps its visibility.
			CommandsListBox.Items.Clear();
			CommandNameLabel.Text = String.Empty;
			CommandDescriptionLabel.Text = String.Empty;

			foreach(var definition in definitions)
			{
				// The display name is shown and the full name is stored as the value, which
				// SelectedCommandFullName returns.
				CommandsListBox.Items.Add(new ListItem(definition.DisplayName, definition.FullName));
			}
		}

		public void PopulateCategories(IEnumerable< String > categories)
		{
			Guard.ArgumentNotNull("categories", categories);

			CommandCategoriesDropDownList.Items.Clear();

			foreach(var category in categories)
			{
				CommandCategoriesDropDownList.Items.Add(new ListItem(category, category));
			}

			if(CommandCategoriesDropDownList.Items.Count > 0)
			{
				// Selecting the first category in code does not raise SelectedIndexChanged, so the
				// editor is not notified of this default.
				CommandCategoriesDropDownList.SelectedIndex = 0;
			}
		}
		#endregion

		#region Event Handler(s)
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}

		protected void OnCommandCategoriesDropDownListSelectedIndexChanged(Object sender, EventArgs e)
		{
			// Throws NullReferenceException if Initialize has not supplied an editor.
			activityEditor.OnCommandCategoryChanged(CommandCategoriesDropDownList.SelectedValue);
		}

		protected void OnCommandsListBoxSelectedIndexChanged(Object sender, EventArgs e)
		{
			activityEditor.OnCommandChanged(CommandsListBox.SelectedValue);

			CommandNameHeaderLabel.Visible = true;
			CommandNameLabel.Text = CommandsListBox.SelectedItem.Text;
		}
		#endregion

		#region IBuiltInCommandSelectorView Member(s)
		/// <summary>
		/// As an explicit interface member, this can be called only through
		/// IBuiltInCommandSelectorView.
		/// </summary>
		void IBuiltInCommandSelectorView.Initialize(IBuiltInCommandActivityEditor editor)
		{
			activityEditor = editor;
		}
		#endregion
	}
}
