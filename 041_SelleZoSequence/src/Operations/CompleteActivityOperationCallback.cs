/*
 * Declares a callback that receives the context of an activity operation.
 */
namespace SelleZo.Sequence.Operations;

public delegate void CompleteActivityOperationCallback(ActivityOperationContext contex);
