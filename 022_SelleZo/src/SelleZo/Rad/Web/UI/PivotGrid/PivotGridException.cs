using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A pivot grid that cannot be built from its fields and data (a field without a valid DataField).</summary>
    [Serializable]
    public class PivotGridException : Exception
    {
        public PivotGridException()
        {
        }

        public PivotGridException(string message)
            : base(message)
        {
        }

        public PivotGridException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected PivotGridException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
