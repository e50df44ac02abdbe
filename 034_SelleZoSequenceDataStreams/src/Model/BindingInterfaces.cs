using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    // The runtime bindings of a data stream's elements, each the component-controller base type
    // that an element type names for its binding; each gives the element's content for a request.

    /// <summary>
    /// Binding of a visual: its content is the visual with its data and format.
    /// </summary>
    public interface IVisualBinding : IDataStreamElementBinding
    {
    }

    /// <summary>
    /// Binding of a visual's translator: turns the rows of the visual's data view into the shape
    /// the visual shows.
    /// </summary>
    public interface ITranslatorBinding : IDataStreamElementBinding
    {
    }

    /// <summary>
    /// Binding of a visual's formatter: its content is the visual's display settings.
    /// </summary>
    public interface IVisualFormatterBinding : IDataStreamElementBinding
    {
    }

    /// <summary>
    /// Binding of a dashboard filter.
    /// </summary>
    public interface IDashboardFilterBinding : IDataStreamElementBinding
    {
    }

    /// <summary>
    /// Binding of a dashboard: enumerates its tiles' and its filters' bindings.
    /// </summary>
    internal interface IDashboardBinding : IDataStreamElementBinding, IEnumerable<TileBinding>, IEnumerable<IDashboardFilterBinding>
    {
    }
}
