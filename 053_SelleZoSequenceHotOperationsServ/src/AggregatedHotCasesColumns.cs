/*
 * Returns a bound column's value, except that the marker "sqManyGroups" is replaced by the text
 * the hot-operations resource manager holds under that same key. Any other value, null included,
 * passes through unchanged.
 */
using SelleZo.Sequence.Flowtime.Services.Views;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations.Services
{
    [DataContract]
    public class AggregatedHotCasesColumns : DataBoundViewColumn
    {
        public override object GetValue(System.ComponentModel.ICustomTypeDescriptor record)
        {
            object value = base.GetValue(record);
            if(value != null)
            {
                if (value.ToString() == "sqManyGroups")
                {
                    return SelleZo.Sequence.Runtime.WorkflowRuntime.Engine.GetService<IHotOperationRuntime>().ResourceManager.GetString("sqManyGroups");
                }
            }

            return value;
        }
    }
}
