/*
 * Changes a dynamic method so that invoking it sends no request. The output activity then produces
 * only the reply for the listener's call.
 */
using SelleZo.Sequence.Dynamic;

namespace SelleZo.Sequence.Activities
{
    internal sealed class WebServiceOutputActivityProxyBehavior : IDynamicProxyBehavior
    {
        #region Constructors
        internal WebServiceOutputActivityProxyBehavior()
        {
        }
        #endregion

        #region IDynamicProxyBehavior implementation
        /// <summary>
        /// With RequestFormatter set to null, no request formatting takes place for this method.
        /// </summary>
        void IDynamicProxyBehavior.ApplyBehavior(DynamicMethod method)
        {
            // do not send any request to host
            method.RequestFormatter = null;
        }
        #endregion
    }
}
