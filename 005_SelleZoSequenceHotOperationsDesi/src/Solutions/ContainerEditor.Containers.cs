using SelleZo.Sequence.DataStreams.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Solutions
{
    /// <summary>
    /// The containers a solution's dashboards can be filed under: those of the stored data streams
    /// (the data stream definition service of the engine), each once, in name order.
    /// </summary>
    public partial class ContainerEditor
    {
        private List<string> GetAvailableContainers()
        {
            var definitionService = Engine.GetService<IDataStreamDefinitionService>();

            if (definitionService == null)
            {
                return new List<string>();
            }

            return definitionService.DataStreams
                .Select(d => d.Container)
                .Where(c => !string.IsNullOrWhiteSpace(c))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(c => c, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}
