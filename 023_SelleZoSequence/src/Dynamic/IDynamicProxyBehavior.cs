namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyBehavior Interface
    /// <summary>
    /// Defines the interface implemented by a <see cref="DynamicMethod"/> proxy behavior.
    /// </summary>
    public interface IDynamicProxyBehavior
    {
        /// <summary>
        /// Applies the proxy behavior to a dynamic method.
        /// </summary>
        /// <param name="method">The target <see cref="DynamicMethod"/>.</param>
        void ApplyBehavior(DynamicMethod method);
    }
    #endregion
}
