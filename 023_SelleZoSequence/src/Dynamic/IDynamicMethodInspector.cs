namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicMethodInspector Interface
    /// <summary>
    /// Defines an inspector applied to a <see cref="DynamicMethod"/>.
    /// </summary>
    public interface IDynamicMethodInspector
    {
        /// <summary>
        /// This method is invoked before invoking the associated method.
        /// </summary>
        /// <param name="instance">The instance that owns the method.</param>
        /// <param name="inputs">
        ///   The method inputs. The value of this parameter can be
        ///   modified in the intercepted method
        /// </param>
        void OnBeforeInvoke(object instance, ref object[] inputs);

        /// <summary>
        /// This method is Invoked after invoking the associated method.
        /// </summary>
        /// <param name="instance">The instance that owns the method.</param>
        /// <param name="result">The method returned value.</param>
        /// <param name="outputs">The method outputs.</param>
        void OnAfterInvoke(object instance, ref object result, ref object[] outputs);
    }
    #endregion
}
