namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Allow interruption of delay.
    /// </summary>
    public interface IMightDelay
    {
        /// <summary>
        /// Resumes from delay.
        /// </summary>
        void ResumeFromDelay();
    }
}
