/*
 * One call through which writer editors push UI state into an activity.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities
{
    internal interface IFileWriterPropertiesEditor
    {
        void UpdateActivityDefinition(Sequence.Activity activity);
    }
}
