using SelleZo.Sequence.Design.Web;
using System;
using System.Linq;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    /// <summary>
    /// Component resolution service for <see cref="Visual"/> components.
    /// </summary>
    public class VisualComponentResolutionService : IComponentResolutionService
    {
        Guid visualId;

        public VisualComponentResolutionService(Guid visualId)
        {
            this.visualId = visualId;
        }

        public string BaseQuery
        {
            get
            {
                // Query string fragment that identifies this visual, for example "visualId="
                // followed by the Guid in its default "D" format.
                return "visualId=" + visualId.ToString();
            }
        }

        public object GetComponent(IComponentDesignerHost host, object parent)
        {
            // Provides ability for visual to be added directly to data streams
            var dataStream = parent as DataStream;
            Visual visual = null;
            if (dataStream != null)
            {
                visual = dataStream.Visuals.FirstOrDefault(v => v.Id == visualId);
            }

            return visual;
        }
    }
}
