/*
 * Builds a row identity by joining the record's TaskId and TaskTeamId with a semicolon, so the
 * same task listed under two teams gets two distinct keys.
 */
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Flowtime.Services.Views;

namespace SelleZo.Sequence.HotOperations.Services
{
    internal class OpsManagerTasksIdentityColumn : ICalculatorColumn
    {
        public object CalculateValue(System.ComponentModel.ICustomTypeDescriptor record)
        {
            long taskId = ComponentModelUtil.GetValue<long>(record, "TaskId");
            int teamId = ComponentModelUtil.GetValue<int>(record, "TaskTeamId");

            // For example, TaskId 42 and TaskTeamId 7 give "42;7".
            return taskId + ";" + teamId;
        }
    }
}
