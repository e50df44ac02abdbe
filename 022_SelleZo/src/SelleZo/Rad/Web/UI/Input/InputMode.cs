namespace SelleZo.Rad.Web.UI
{
    /// <summary>How a text box takes its text: one line, several lines, or hidden characters.</summary>
    public enum InputMode
    {
        SingleLine,
        MultiLine,
        Password,
        // One line holding a web address (the browser's url input).
        Url
    }
}
