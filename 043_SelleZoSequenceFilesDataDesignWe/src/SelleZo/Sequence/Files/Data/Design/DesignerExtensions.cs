/*
 * Finds a file data source in a data model by name, ignoring case. Other source kinds are skipped,
 * the first match wins, and null means no match.
 */
namespace SelleZo.Sequence.Files.Data.Design {
    using System.Linq;
    using SelleZo.Sequence;
    using SelleZo.Sequence.Data;

    internal static class DesignerExtensions {
        internal static FileDataSourceDefinition GetDataSource(this DataModel dataModel, string name) {
            return dataModel.DataSources.OfType<FileDataSourceDefinition>()
                .Where(ds => ds.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
        }
    }
}
