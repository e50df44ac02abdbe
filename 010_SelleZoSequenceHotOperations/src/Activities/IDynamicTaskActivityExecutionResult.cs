using System;

namespace SelleZo.Sequence.HotOperations.Activities
{
  /// <summary>
  /// Represents the result of the execution of a dynamic task activity.
  /// </summary>
  public interface IDynamicTaskActivityExecutionResult
  {
    /// <summary>
    /// Gets the id of the activity instance of the task.
    /// </summary>
    long ActivityInstanceId { get; }

    /// <summary>
    /// Gets the due date of the task.
    /// </summary>
    DateTime? DueDate { get; }

    /// <summary>
    /// Gets or sets the effort of the task.
    /// </summary>
    int? Effort { get; set; }

    /// <summary>
    /// Gets the master workflow instance that holds the dynamic task.
    /// </summary>
    long MasterWorkflowInstanceId { get; }

    /// <summary>
    /// Gets the prioritization of the task.
    /// </summary>
    int Prioritization { get; }

    /// <summary>
    /// Gets the subject of the task.
    /// </summary>
    string Subject { get; }
  }
}
