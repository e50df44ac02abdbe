using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Indexed by the tile's Guid through the indexer below, in addition to whatever indexing the
    /// base collection provides.
    /// </summary>
    [CollectionDataContract]
    [Serializable]
    public class TileCollection : DataStreamElementCollection<Tile>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TileCollection"/> class.
        /// </summary>
        /// <param name="qualifiedName">The qualified name.</param>
        /// <param name="owner">The owner.</param>
        public TileCollection(string qualifiedName, Dashboard owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TileCollection"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected TileCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Gets the <see cref="Tile"/> with the specified id.
        /// </summary>
        /// <value>
        /// The <see cref="Tile"/>.
        /// </value>
        /// <param name="id">The unique identifier.</param>
        /// <returns>The tile or null.</returns>
        public Tile this[Guid id]
        {
            // Linear scan in collection order; the first tile with a matching id wins if ids were
            // ever duplicated.
            get
            {
                foreach (var item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                // Returns null rather than throwing when no tile matches, including for Guid.Empty
                // on a collection whose tiles all have ids.
                return null;
            }
        }
    }
}
