/*
 * Serializes a dashboard tile together with its visual for one request. TileBinding holds the tile
 * and its visual binding, and GetContent builds a new TileContent for each request. When written,
 * that content emits one object with the tile's name, id and sizes, followed by a nested "visual"
 * object filled from the visual binding's content for the same request.
 */
using System;
using System.Runtime.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    [DataContract]
    internal class TileBinding : IDataStreamElementBinding
    {
        private Tile tile;
        private IDataStreamElementBinding visual;

        internal TileBinding(Tile tile, IDataStreamElementBinding visualBinding)
        {
            Guard.ArgumentNotNull("tile", tile);
            Guard.ArgumentNotNull("visual", visualBinding);

            this.tile = tile;
            this.visual = visualBinding;
        }

        internal Guid TileId => tile.Id;

        /// <summary>
        /// Forwards to the public virtual GetContent, so a subclass that overrides it also changes
        /// what the interface returns.
        /// </summary>
        object IDataStreamElementBinding.GetContent(IRequest request)
        {
            return GetContent(request);
        }

        private class TileContent : IRawObject
        {
            private Tile tile;
            private IRequest request;
            private IDataStreamElementBinding visualBinding;

            public TileContent(Tile tile, IDataStreamElementBinding visualBinding, IRequest request)
            {
                this.tile = tile;
                this.visualBinding = visualBinding;
                this.request = request;
            }

            private void WriteVisual(IRawObjectWriter writer)
            {
                // The visual binding's content is created here, at write time, not when the
                // TileContent is constructed.
                writer.WriteValue(this.visualBinding.GetContent(this.request));
            }

            void IRawObject.WriteTo(IRawObjectWriter writer)
            {
                writer.WriteStartObject();

                writer.WritePropertyName("name");
                    writer.WriteValue(this.tile.Name);
                writer.WritePropertyName("id");
                    writer.WriteValue(this.tile.Id);
                writer.WritePropertyName("sizeX");
                    writer.WriteValue(this.tile.SizeX);
                writer.WritePropertyName("sizeY");
                    writer.WriteValue(this.tile.SizeY);

                writer.WritePropertyName("visual");
                    // The start and end object calls around WriteVisual supply the braces, so
                    // whatever the visual content writes ends up inside the "visual" property.
                    writer.WriteStartObject();
                    this.WriteVisual(writer);
                    writer.WriteEndObject();

                writer.WriteEndObject();
            }
        }

        public virtual object GetContent(IRequest request)
        {
            return new TileBinding.TileContent(this.tile, this.visual, request);
        }
    }
}
