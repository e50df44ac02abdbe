/*
 * Declares the view for picking a built-in command by category. Initialize gives it the
 * IBuiltInCommandActivityEditor whose category and command callbacks it can call; the populate
 * methods fill its category and command lists.
 */
namespace SelleZo.Sequence.Design.Web.UI.BuiltInCommand
{
    using SelleZo.Sequence.BuiltInCommands;
    using System.Collections.Generic;

    internal interface IBuiltInCommandSelectorView
    {
        // Methods
        void Initialize(IBuiltInCommandActivityEditor editor);
        void PopulateCategories(IEnumerable<string> categories);
        void PopulateCommands(IEnumerable<BuiltInCommandDefinition> definitions);

        // Properties
        string SelectedCategory { get; set; }
        /// <summary>
        /// Write-only: the view shows the description but never returns it.
        /// </summary>
        string SelectedCommandDescription { set; }
        string SelectedCommandFullName { get; set; }
        string SelectedCommandName { get; }
    }
}
