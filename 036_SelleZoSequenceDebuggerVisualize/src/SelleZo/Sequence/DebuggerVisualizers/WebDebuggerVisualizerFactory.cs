using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.DebuggerVisualizers.Web.UI.Common;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.DebuggerVisualizers
{
    /// <summary>
    /// Finds the web visualizers of a type: those its WebDebuggerVisualizer attributes name (a
    /// visualizer whose type can't be loaded is left out), then this part's own: text and XML for
    /// strings, the table for other collections.
    /// </summary>
    public static class WebDebuggerVisualizerFactory
    {
        public static IList<WebDebuggerVisualizerInfo> GetVisualizers(Type type)
        {
            List<WebDebuggerVisualizerInfo> visualizers = new List<WebDebuggerVisualizerInfo>();

            foreach (WebDebuggerVisualizerAttribute attribute in type.GetCustomAttributes(typeof(WebDebuggerVisualizerAttribute), true))
            {
                Type visualizerType = Type.GetType(attribute.VisualizerTypeName, false);
                if (visualizerType != null && typeof(IWebDebuggerVisualizer).IsAssignableFrom(visualizerType))
                {
                    visualizers.Add(new WebDebuggerVisualizerInfo((IWebDebuggerVisualizer)Activator.CreateInstance(visualizerType),
                        attribute.Description ?? visualizerType.Name));
                }
            }

            if (type == typeof(string))
            {
                visualizers.Add(new WebDebuggerVisualizerInfo(new TextWebDebuggerVisualizer(), "Text Visualizer"));
                visualizers.Add(new WebDebuggerVisualizerInfo(new XmlStringWebDebuggerVisualizer(), "XML Visualizer"));
            }
            else if (typeof(IEnumerable).IsAssignableFrom(type) || typeof(System.ComponentModel.IListSource).IsAssignableFrom(type))
            {
                visualizers.Add(new WebDebuggerVisualizerInfo(new TabularDataDebuggerVisualizer(), "Table Visualizer"));
            }

            return visualizers;
        }
    }
}
