using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A data source over an entity data model: its data views run the model's queries.
    /// </summary>
    [Serializable]
    public class EntityModelDataSource : DataSource
    {
        public EntityModelDataSource() { }

        public DataStreamEntityDataModel DataModel
        {
            get { return Get<DataStreamEntityDataModel>("DataModel"); }
            set { Set<DataStreamEntityDataModel>("DataModel", value); }
        }
    }
}
