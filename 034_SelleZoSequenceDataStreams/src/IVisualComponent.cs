namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A visual as its format editors (035) see it: the formatter that holds its display settings.
    /// </summary>
    public interface IVisualComponent
    {
        VisualFormatter Formatter { get; }
    }
}
