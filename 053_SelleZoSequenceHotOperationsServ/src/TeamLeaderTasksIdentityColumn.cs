/*
 * Builds a row key by joining the task id and its team id with a semicolon; for example, task 42
 * in team 7 gives "42;7".
 */
using System.ComponentModel;
using System.Linq;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Utility;

namespace SelleZo.Sequence.HotOperations.Services
{
    class TeamLeaderTasksIdentityColumn : ICalculatorColumn
    {
        public object CalculateValue(ICustomTypeDescriptor record)
        {
            long taskId = ComponentModelUtil.GetValue<long>(record, "TaskId");
            int taskTeamId = ComponentModelUtil.GetValue<int>(record, "TaskTeamId");
            return string.Concat(taskId, ";", taskTeamId);
        }
    }
}
