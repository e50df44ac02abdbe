using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    // The design-time binding contracts that the data stream elements name as the base types of their
    // design-time component controllers ("…Design.Runtime.IDesigntime…Binding, SelleZo.Sequence.DataStreams.Design"
    // in 034's Cm); each is the runtime contract of the same element, so the designer's bindings serve the
    // same requests as the runtime's.

    /// <summary>
    /// Design-time binding of a visual.
    /// </summary>
    public interface IDesigntimeVisualBinding : IVisualBinding
    {
    }

    /// <summary>
    /// Design-time binding of a visual's translator.
    /// </summary>
    public interface IDesigntimeTranslatorBinding : ITranslatorBinding
    {
    }

    /// <summary>
    /// Design-time binding of a visual's formatter.
    /// </summary>
    public interface IDesigntimeVisualFormatterBinding : IVisualFormatterBinding
    {
    }

    /// <summary>
    /// Design-time binding of a dashboard: enumerates its tiles' and its filters' bindings.
    /// </summary>
    internal interface IDesigntimeDashboardBinding : IDashboardBinding
    {
    }

    /// <summary>
    /// Design-time factory of the handlers of a data stream's requests.
    /// </summary>
    public interface IDesigntimeRequestHandlerFactory : IRequestHandlerFactory
    {
    }
}
