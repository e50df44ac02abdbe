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
        ValidationFailed
    }
}
