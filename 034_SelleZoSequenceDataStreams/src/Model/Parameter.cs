using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A named, typed value a data view is run with. Where the value comes from is the parameter
    /// type's IParameterBinding component controller.
    /// </summary>
    [Serializable]
    public abstract class Parameter : DataStreamElement
    {
        protected Parameter() { }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set<string>("Name", value); }
        }

        public ParameterDataType DataType
        {
            get { return Get<ParameterDataType>("DataType", ParameterDataType.Object); }
            set { Set<ParameterDataType>("DataType", value); }
        }
    }
}
