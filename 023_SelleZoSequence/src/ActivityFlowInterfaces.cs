namespace SelleZo.Sequence
{
    /// <summary>
    /// Marks an activity that only shapes the flow (start, end, goto) and has no work of its own.
    /// </summary>
    public interface IFlowActivity
    {
    }

    /// <summary>
    /// Marks an activity a goto activity may jump to.
    /// </summary>
    public interface IGotoTargetActivity
    {
    }

    /// <summary>
    /// Marks an activity that can be chosen as the target of a compensation.
    /// </summary>
    public interface ICompensationTargetActivity
    {
    }

    /// <summary>
    /// Marks the activity that starts a flow.
    /// </summary>
    public interface IStartEventActivity
    {
    }

    /// <summary>
    /// Marks an activity that hands a task to users; only its instances own tasks.
    /// </summary>
    public interface ITaskActivity
    {
    }

    /// <summary>
    /// Marks an extension that is part of the product and is attached without configuration.
    /// </summary>
    public interface INativeWorkflowElementExtension
    {
    }
}
