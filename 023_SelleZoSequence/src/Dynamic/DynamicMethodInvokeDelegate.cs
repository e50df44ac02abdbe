#region Using Directives
using System;
#endregion

namespace SelleZo.Sequence.Dynamic
{
    #region DynamicMethodInvokeDelegate Delegate
    /// <summary>
    /// Defines a delegate used to invoke a dynamic method member.
    /// </summary>
    /// <param name="target">The target instance to invoke the member on.</param>
    /// <param name="inputs">The member inputs.</param>
    /// <param name="outputs">The member outputs.</param>
    /// <returns>Returns the result of the member invocation.</returns>
    internal delegate object DynamicMethodInvokeDelegate(object target, object[] inputs, object[] outputs);
    #endregion
}
