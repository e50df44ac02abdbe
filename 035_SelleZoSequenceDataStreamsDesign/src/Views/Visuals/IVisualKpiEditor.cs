using System;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    interface IVisualKpiEditor
    {
        /// <summary>
        /// Identifier of the KPI chosen in the editor.
        /// </summary>
        Guid SelectedKpi { get; }
    }
    public enum VisualSourceType
    {
        /// <summary>
        /// None means the visual value has no source assigned.
        /// </summary>
        None,
        /// <summary>
        /// Represents an expression value type.
        /// </summary>
        Expression,
        /// <summary>
        /// Represents a context value type.
        /// </summary>
        Context,
        /// <summary>
        /// Represents a dashboard filter value type.
        /// </summary>
        DashboardFilter
    }
}
