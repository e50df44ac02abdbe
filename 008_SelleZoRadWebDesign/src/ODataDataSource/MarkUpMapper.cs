using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Rad.Web.UI.ODataSource;

namespace SelleZo.Rad.Web.Design.ODataDataSource.WizardForm
{
    /// <summary>Writes the models picked in the OData wizard into the data source's schema (its markup).</summary>
    internal static class MarkUpMapper
    {
        /// <summary>Adds the model (an entity type, read from its entity set) with the picked fields to the data source's schema.</summary>
        public static void MapModels(RadODataDataSource dataSource, string modelID, string set, string[] fields)
        {
            DataModel model = new DataModel();
            model.ModelID = modelID;
            model.Set = set;
            foreach (string fieldName in fields ?? new string[0])
            {
                DataModelField field = new DataModelField();
                field.FieldName = fieldName;
                model.Fields.Add(field);
            }
            dataSource.Schema.Add(model);
        }
    }
}
