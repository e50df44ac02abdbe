/*
 * Names the converter direction an advanced option edits, and the contracts between an
 * advanced-options editor and the property editors registered with it.
 */
namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    public enum ConverterType
    {
        From,
        To
    }

    internal interface IAdvancedOptionsEditor
    {
        AdvancedOption AdvancedOption { get; set; }

        void RegisterAdvancedOptionsPropertiesEditor(IAdvancedOptionsPropertiesEditor editor);
    }

    internal interface IAdvancedOptionsPropertiesEditor
    {
        void UpdateConverter();
    }
}
