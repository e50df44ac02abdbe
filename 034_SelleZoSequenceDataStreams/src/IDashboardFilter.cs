/*
 * Contract for a persisted dashboard filter: its identity, display settings and values, with its
 * named parameters exposed in three forms: a map, display texts and values.
 */
namespace SelleZo.Sequence.DataStreams
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Internal;

    internal interface IDashboardFilter : IPersistedWorkflowElement
    {
        Guid Id { get; }
        string Name { get; set; }
        string Alias { get; set; }
        IList<string> Values { get; }
        int Width { get; set; }

        IDictionary<string, string> GetNamedParameters();
        IList<string> GetNamedParametersDisplayText();
        IList<string> GetNamedParametersValues();
    }
}
