/*
 * Calculated column that classifies a message row by its behavior type and assigned employee code.
 * It returns 1 for an unassigned queue item and 2 for a queue item assigned to the current user.
 * Every other row, including non-queue behaviors, gets 0.
 */
using System;
using System.ComponentModel;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Messaging;
using SelleZo.Sequence.Runtime;
using WorkflowEngineExtensions = SelleZo.Sequence.Runtime.WorkflowEngineExtensions;
using WorkflowRuntime = SelleZo.Sequence.Runtime.WorkflowRuntime;

namespace SelleZo.Sequence.Flowtime.Services.Views.Messages
{
    class QueueTypeColumn : ICalculatorColumn
    {
        public object CalculateValue(ICustomTypeDescriptor record)
        {
            Guid behaviorType = ComponentModelUtil.GetValue<Guid>(record, "fldMessageBehaviorType");
            int employeeCode = ComponentModelUtil.GetValue<int>(record, "fldEmployeeCode");

            // A behavior is created for each row from the engine's type name; if Type.GetType
            // cannot resolve the name, Activator.CreateInstance receives null and throws
            // ArgumentNullException.
            ITaskBehavior behavior = Activator.CreateInstance(Type.GetType(MessageBehaviorType.GetMessageBehaviorType(WorkflowRuntime.Engine, behaviorType).Type)) as ITaskBehavior;

            // A created object that is not an ITaskBehavior becomes null here, and the row falls
            // through to 0.
            if (behavior != null && behavior.IsQueue)
            {
                // Employee code 0 marks an unassigned item: a queue row with code 0 gives 1, and a
                // row with code 42 gives 2 only when the current user's id is 42.
                if (employeeCode == 0)
                {
                    return 1;
                }

                if (employeeCode == WorkflowEngineExtensions.GetCurrentUser(WorkflowRuntime.Engine).UserId)
                {
                    return 2;
                }
            }

            return 0;
        }
    }
}
