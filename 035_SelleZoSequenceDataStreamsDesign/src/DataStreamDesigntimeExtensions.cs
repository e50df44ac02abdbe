/*
 * Design-time helpers for data streams. They build a session key from a stream's id, recognize
 * visual-designer dashboard requests by their type, find a KPI of the stream behind a visual, and
 * create the translator that a visual's class names through an attribute.
 */
namespace SelleZo.Sequence.DataStreams.Design
{
    using SelleZo.Sequence.DataStreams.ComponentModel;
    using SelleZo.Sequence.DataStreams.Design.Web;
    using SelleZo.Sequence.DataStreams.Runtime;
    using System;
    using System.Linq;
    using System.Reflection;

    internal static class DataStreamDesigntimeExtensions
    {
        internal static string CreateDataStreamDesignSessionKey(this DataStream dataStream)
        {
            return CreateDataStreamDesignSessionKey(dataStream.Id);
        }

        internal static string CreateDataStreamDesignSessionKey(Guid dataStreamId)
        {
            // The "N" format gives 32 hex digits with no hyphens, so both overloads produce the
            // same key for a stream and for its id.
            return dataStreamId.ToString("N");
        }

        internal static bool IsVisualDesignerRequest(this IRequest request)
        {
            return request is Design.Contracts.VisualDesignerDashboardRequest;
        }

        internal static Kpi GetVisualKpiById(this VisualDescriptor visualDescriptor, Guid KpiId)
        {
            return visualDescriptor.DataStreamDescriptor.DataStream.Kpis.FirstOrDefault(k => k.Id == KpiId);
        }

        internal static VisualTranslator CreateTranslator(this Visual visual)
        {
            var attr = visual.GetType().GetCustomAttribute<VisualTranslatorAttribute>(true);
            if (attr == null)
            {
                return null;
            }

            return (VisualTranslator)Activator.CreateInstance(attr.VisualTranslatorType);
        }
    }
}
