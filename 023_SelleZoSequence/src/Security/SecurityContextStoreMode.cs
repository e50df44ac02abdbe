namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Where a web request keeps its security context: with the request, or with the thread.
    /// </summary>
    public enum SecurityContextStoreMode
    {
        HttpContextMode,
        ThreadMode,
    }
}
