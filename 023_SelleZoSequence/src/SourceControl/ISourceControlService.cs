using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.SourceControl
{
    /// <summary>
    /// The engine service that keeps workflow elements (a workflow, its forms and activities) under
    /// source control: check out to a user, check in under a label, undo a check-out, list the versions
    /// checked in and get one back. The engine lists an implementation in its
    /// configuration, and where none is listed the callers skip source control.
    /// </summary>
    public interface ISourceControlService
    {
        void CheckOut(WorkflowElement workflowElement, int userId, bool recursive);

        void CheckIn(WorkflowElement workflowElement, int userId, string labelName, string labelDescription, bool recursive);

        void UndoCheckOut(WorkflowElement workflowElement, int userId, bool recursive);

        WorkflowElementSourceControlStatus IsCheckedOut(WorkflowElement workflowElement);

        IDictionary<WorkflowElement, WorkflowElementSourceControlStatus> GetWorkflowElementsStatus(Workflow workflow);

        IEnumerable<SourceControlVersion> GetVersions(Guid workflowId, WorkflowElement workflowElement);

        void GetVersion(WorkflowElement workflowElement, int userId, int versionId, string labelName, bool recursive);
    }
}
