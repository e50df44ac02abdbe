/*
 * Grid column that shows its bound value unchanged, except for the marker value sqManyGroups,
 * which is replaced by the hot-operation runtime's localized text for the same resource key.
 */
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using System.Runtime.Serialization;
using System.Text;

namespace SelleZo.Sequence.HotOperations.Services
{
    [DataContract]
    public class OpsManagerAggregatedTasksTeamColumns : DataBoundViewColumn
    {
        #region overrides
        public override object GetValue(System.ComponentModel.ICustomTypeDescriptor record)
        {
            object value = base.GetValue(record);
            // Null and every other value pass through unchanged; the comparison uses the value's
            // string form.
            if (value != null && value.ToString() == "sqManyGroups")
            {
                return WorkflowRuntime.Engine.GetService<IHotOperationRuntime>().ResourceManager.GetString("sqManyGroups");
            }
            return value;
        }
        #endregion
    }
}
