using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Activities
{
    internal sealed class WebServiceInputActivityProxyBehavior : IDynamicProxyBehavior
    {
        #region Constructors
        internal WebServiceInputActivityProxyBehavior()
        {
        }
        #endregion

        #region IDynamicProxyBehavior implementation
        /// <summary>
        /// With no response formatter, the incoming call gets no reply from this step; a later
        /// Output or Fault step answers it through this execution context.
        /// </summary>
        void IDynamicProxyBehavior.ApplyBehavior(DynamicMethod method)
        {
            // remove response formatter so we wont be sending any response immediately
            // response will be sent by Output or Fault activity later
            method.ResponseFormatter = null;
        }
        #endregion
    }
}
