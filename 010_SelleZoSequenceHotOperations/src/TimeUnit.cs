namespace SelleZo.Sequence.HotOperations
{
  /// <summary>
  /// Represents a unit of time.
  /// </summary>
  public enum TimeUnit : int
  {
    /// <summary>
    /// A day.
    /// </summary>
    Day = 0,

    /// <summary>
    /// A week.
    /// </summary>
    Week = 1,

    /// <summary>
    /// A month.
    /// </summary>
    Month = 2,

    /// <summary>
    /// A year.
    /// </summary>
    Year = 3,

    /// <summary>
    /// An hour.
    /// </summary>
    Hour = 4
  }
}
