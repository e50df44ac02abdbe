/*
 * Outcome of one deployment process item: success, failure or warning.
 */
namespace SelleZo.Sequence.Deployment
{
    internal enum DeploymentProcessItemStatus
    {
        Success,
        Failure,
        Warning
    }
}
