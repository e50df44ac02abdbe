namespace SelleZo.Sequence.Dynamic
{
    #region IDynamicProxyInstanceProvider Interface
    /// <summary>
    /// Defines a <see cref="DynamicProxy"/> instance provider.
    /// </summary>
    public interface IDynamicProxyInstanceProvider
    {
        /// <summary>
        /// Creates a new instance of the proxy type.
        /// </summary>
        /// <param name="proxy">The instance parent proxy.</param>
        /// <returns>Returns a new instance of the proxy type.</returns>
        object CreateInstance(DynamicProxy proxy);
        /// <summary>
        /// Releases a existing instance of the proxy type.
        /// </summary>
        /// <param name="instance">The instance to release.</param>
        void ReleaseInstance(object instance);
    }
    #endregion
}
