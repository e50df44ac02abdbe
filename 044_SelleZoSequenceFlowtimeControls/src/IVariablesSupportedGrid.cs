namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// A grid that can display variables.
    /// </summary>
    public interface IVariablesSupportedGrid
    {
        /// <summary>
        /// Lets a grid turn the display of workflow variables on or off.
        /// </summary>
        bool DisplayVariables { get; set; }
    }
}
