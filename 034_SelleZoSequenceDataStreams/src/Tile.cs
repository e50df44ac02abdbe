using System;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.Internal;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Defines a be displayed as tile on dashboards.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Tile : DataStreamElement, IDataStreamElementReference
    {

        #region Properties

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [DataMember]
        public Guid Id
        {
            // Read-only from outside; the value is assigned only through Set("Id", ...) in Init,
            // so a tile keeps the id it was created or deserialized with.
            get { return Get<Guid>("Id"); }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name of the tile.
        /// </value>
        [DataMember]
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }

        /// <summary>
        /// Gets or sets the size x.
        /// </summary>
        /// <value>
        /// The size x.
        /// </value>
        [DataMember]
        public int SizeX
        {
            get { return Get<int>("SizeX"); }
            set { Set("SizeX", value); }
        }


        /// <summary>
        /// Gets or sets the size y.
        /// </summary>
        /// <value>
        /// The size y.
        /// </value>
        [DataMember]
        public int SizeY
        {
            get { return Get<int>("SizeY"); }
            set { Set("SizeY", value); }
        }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        [DataMember]
        public int Order
        {
            get { return Get<int>("Order"); }
            set { Set("Order", value); }
        }

        /// <summary>
        /// Gets or sets the visual.
        /// </summary>
        /// <value>
        /// The id of the visual.
        /// </value>
        [DataMember]
        public Guid Visual
        {
            get { return Get<Guid>("Visual"); }
            set { Set("Visual", value); }
        }

        /// <summary>
        /// Explicit implementation so reference-walking code sees the tile as pointing at its
        /// visual; reading or writing ToId is the same as reading or writing Visual.
        /// </summary>
        Guid IDataStreamElementReference.ToId
        {
            get { return Visual; }
            set { Visual = value; }
        }

        #endregion

        /// <summary>
        /// Runs after base.Init, so a value already loaded by the base is seen before deciding to
        /// generate a new id.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Only a missing id is replaced, so a tile restored with an existing id keeps it and
            // references to it stay valid.
            if (Id == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }
    }
}
