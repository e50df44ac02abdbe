namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Visibility of the source bucket of a board.
    /// </summary>
    public enum BoardControlSourceBucketVisibility
    {
        /// <summary>
        /// Explicit values fix the numbers used when the value is stored or passed as an integer.
        /// </summary>
        Visible = 0,
        Collapsed = 1,
        Hidden = 2,
    }
}
