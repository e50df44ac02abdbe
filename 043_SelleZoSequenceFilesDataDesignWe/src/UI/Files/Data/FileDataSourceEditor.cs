/*
 * Contracts for a file data source editor, which exposes its query name, definition, new flag and
 * data model, and for the property editors that register with it and update the data model.
 */
using System.Web.UI.WebControls;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Design.Web.UI.Files;

namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data
{
    internal interface IFileDataSourceEditor
    {
        string QueryName { get; set; }
        FileDataSourceDefinition DataSourceDefinition { get; }
        bool IsNew { get; }
        EntityDataModel DataModel { get; }
        void RegisterFileDataSourcePropertiesEditor(IFileDataSourcePropertiesEditor editor);
        void UpdateDataModel();
    }

    public interface IFileDataSourcePropertiesEditor
    {
        void UpdateDataModel();
    }
}
