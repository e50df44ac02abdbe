namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// The members are not ordered by severity: Information comes after FatalError. Do not compare
    /// levels numerically.
    /// </summary>
    public enum ValidationErrorLevel
    {
        Warning,
        Error,
        FatalError,
        Information,
        ValidationFailed,
        // The deployment validators report what they checked and found in order (Success) and notes (Info).
        Info,
        Success
    }
}
