using System;

namespace SelleZo.Sequence.Analytics.Design
{
    /// <summary>
    /// A KPI that a visual still shows cannot be removed (the dashboard observer throws it, the KPI
    /// editor shows its message).
    /// </summary>
    [Serializable]
    public class KpiReferenceExeption : Exception
    {
        public KpiReferenceExeption() { }
        public KpiReferenceExeption(string message) : base(message) { }
        public KpiReferenceExeption(string message, Exception inner) : base(message, inner) { }
    }
}
