/*
 * Declares callbacks for changes to the selected command category and command name.
 */
namespace SelleZo.Sequence.Design.Web.UI.BuiltInCommand
{
    internal interface IBuiltInCommandActivityEditor
    {
        void OnCommandCategoryChanged(string commandCategory);
        void OnCommandChanged(string commandName);
    }
}
