namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Layout mode of a dashboard grid.
    /// </summary>
    public enum DashboardControlGridMode
    {
        /// <summary>
        /// Explicit values keep the numbering stable if members are reordered.
        /// </summary>
        Auto = 0,
        Fixed = 1,
        Fluid = 2,
        /// <summary>The grid laid out by the server, as the portal's dashboard web part asks.</summary>
        Server = 3,
    }
}
