using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The entity data model held by an entity model data source of a data stream.
    /// </summary>
    [Serializable]
    [Designer(ComponentModel.Cm.DataStreamEntityDataModelWebDesigner, typeof(IWebDesigner))]
    public class DataStreamEntityDataModel : EntityDataModel
    {
        public DataStreamEntityDataModel() { }
    }
}
