namespace SelleZo.Sequence.DataStreams
{
    public interface IDataStreamThemeProvider
    {
        DataStreamTheme DefaultTheme { get; }

        /// <summary>
        /// Looks up a theme by name; DefaultTheme is the theme used when no name is given.
        /// </summary>
        DataStreamTheme GetDataStreamTheme(string themeName);
    }
}
