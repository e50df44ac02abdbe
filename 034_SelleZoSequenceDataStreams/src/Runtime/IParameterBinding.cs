/*
 * Runs a binding asynchronously over a string-keyed parameter dictionary with a binding context;
 * the returned Task signals completion.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IParameterBinding
    {
        Task ExecuteBindingAsync(
            IDictionary<string, object> parameters,
            IParameterBindingContext context);
    }
}
