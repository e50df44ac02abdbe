using System.Collections.Generic;

namespace SelleZo.Sequence.Diagnostics
{
    /// <summary>
    ///   Defines the workflow debugging service contract.
    /// </summary>
    public interface IWorkflowDebuggingService
    {
        /// <summary>
        ///   Gets all workflow break points.
        /// </summary>
        /// <param name="workflowId"> The identifier of the target workflow. </param>
        /// <returns> Template break points enumeration. </returns>
        IEnumerable<TemplateBreakPoint> GetBreakPoints(System.Guid workflowId);
        /// <summary>
        ///   Gets all workflow instance break points.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the target workflow instance. </param>
        /// <returns> Instance break points enumeration. </returns>
        IEnumerable<InstanceBreakPoint> GetBreakPoints(long workflowInstanceId);
        /// <summary>
        ///   Sets workflow break point.
        /// </summary>
        /// <param name="workflowId"> The identifier of the target workflow. </param>
        /// <param name="linkId"> The target connection link identifier. </param>
        /// <returns> Template break point. </returns>
        BreakPoint SetBreakPoint(System.Guid workflowId, System.Guid linkId);

        /// <summary>
        ///   Attaches new break point to a workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the workflow instance. </param>
        /// <param name="userId"> The identifier of the user attaching the break point. </param>
        /// <param name="breakPointId">
        ///   The identifier of the break point.
        /// </param>
        void AttachWorkflowInstanceBreakPoint(long workflowInstanceId, int userId, int breakPointId);

        /// <summary>
        ///   Removes all existing workflow break points.
        /// </summary>
        /// <param name="workflowId"> The identifier of the workflow . </param>
        void RemoveAllBreakPoints(System.Guid workflowId);
        /// <summary>
        ///   Removes specific workflow break point.
        /// </summary>
        /// <param name="workflowId"> The identifier of the workflow . </param>
        /// <param name="linkId"> The identifier of the target link. </param>
        void RemoveBreakPoint(System.Guid workflowId, System.Guid linkId);
        /// <summary>
        ///   Removes workflow instance break point.
        /// </summary>
        /// <param name="breakPointId"> The identifier of the workflow break point . </param>
        void RemoveBreakPoint(int breakPointId);

        /// <summary>
        ///   Enables all disabled attached workflow instance  break points.
        /// </summary>
        /// <param name="workflowInstanceId">
        ///   The identifier of the workflow instance.
        /// </param>
        void EnableAllBreakPoints(long workflowInstanceId);
        /// <summary>
        ///   Enables selected attached disabled workflow instance break point.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the target workflow instance. </param>
        /// <param name="linkId"> The identifier of the target connection link. </param>
        void EnableBreakPoint(long workflowInstanceId, System.Guid linkId);
        /// <summary>
        ///   Enables selected attached disabled workflow instance break point.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the target workflow instance. </param>
        /// <param name="breakPointId">
        ///   The identifier of the target break point.
        /// </param>
        void EnableBreakPoint(long workflowInstanceId, int breakPointId);

        /// <summary>
        ///   Disables all attached workflow instance break points.
        /// </summary>
        /// <param name="workflowInstanceId">
        ///   The identifier of the workflow instance.
        /// </param>
        void DisableAllBreakPoints(long workflowInstanceId);
        /// <summary>
        ///   Disables selected attached workflow instance break point.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the target workflow instance. </param>
        /// <param name="linkId"> The identifier of the target connection link. </param>
        void DisableBreakPoint(long workflowInstanceId, System.Guid linkId);
        /// <summary>
        ///   Disables selected attached workflow instance break point.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the target workflow instance. </param>
        /// <param name="breakPointId">
        ///   The identifier of the target break point.
        /// </param>
        void DisableBreakPoint(long workflowInstanceId, int breakPointId);

        /// <summary>
        ///   Continues the execution of the attached workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the workflow instance. </param>
        void Continue(long workflowInstanceId);
        /// <summary>
        ///   Continues the execution of the paused attached workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the workflow instance. </param>
        /// <param name="linkId">
        ///   The identifier of the target enabled break point.
        /// </param>
        void Continue(long workflowInstanceId, System.Guid linkId);
        /// <summary>
        ///   Continues the execution of the paused attached workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId"> The identifier of the workflow instance. </param>
        /// <param name="breakPointId">
        ///   The identifier of the target break point.
        /// </param>
        void Continue(long workflowInstanceId, int breakPointId);

        /// <summary>
        ///   Attaches new debugger instance to the workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">
        ///   The identifier of the workflow instance.
        /// </param>
        void AttachDebugger(long workflowInstanceId);
        /// <summary>
        ///   Detaches debugger instance form the workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">
        ///   The identifier of the workflow instance.
        /// </param>
        void DetachDebugger(long workflowInstanceId);
        /// <summary>
        ///   Gets the last workflow instance.
        /// </summary>
        /// <param name="workflowId"> The identifier of the workflow. </param>
        /// <returns> </returns>
        WorkflowInstance GetLastWorkflowInstance(System.Guid workflowId);
    }
}
