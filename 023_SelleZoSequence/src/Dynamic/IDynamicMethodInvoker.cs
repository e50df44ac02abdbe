using System;

namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicMethodInvoker Interface
    /// <summary>
    /// Defines a dynamic method invoker.
    /// </summary>
    public interface IDynamicMethodInvoker
    {
        /// <summary>
        /// Gets the value indicating whether the <see cref="DynamicMethod"/> can be executed in an asynchronous fashion.
        /// </summary>
        bool IsAsync { get; }

        /// <summary>
        /// Invokes the dynamic method.
        /// </summary>
        /// <param name="instance">The instance to invoke the method on.</param>
        /// <param name="inputs">The method inputs.</param>
        /// <param name="outputs">The method outputs.</param>
        /// <returns>Returns the method result.</returns>
        object Invoke(object instance, object[] inputs, out object[] outputs);

        /// <summary>
        /// Begins invoking the dynamic method.
        /// </summary>
        /// <param name="instance">The instance to invoke the method on.</param>
        /// <param name="inputs">The method inputs.</param>
        /// <param name="callback">The callback delegate.</param>
        /// <param name="state">The caller state.</param>
        /// <returns>Returns the method asynchronous result.</returns>
        IAsyncResult BeginInvoke(object instance, object[] inputs, AsyncCallback callback, object state);

        /// <summary>
        /// Ends invoking the dynamic method.
        /// </summary>
        /// <param name="instance">The instance to invoke the method on.</param>
        /// <param name="outputs">The method outputs.</param>
        /// <param name="result">
        ///   The method asynchronous result previously returned in the <see cref="BeginInvoke"/> method.
        /// </param>
        /// <returns>Returns the method result.</returns>
        object EndInvoke(object instance, out object[] outputs, IAsyncResult result);
    }
    #endregion
}
