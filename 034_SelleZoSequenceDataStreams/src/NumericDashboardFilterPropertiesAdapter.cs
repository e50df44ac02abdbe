using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataStreams.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The properties adapter of the "Number" filter category (<see cref="NumericDashboardFilter"/>), for the
    /// designer's number filter editor (035), which reads and writes the filter's number type under
    /// <see cref="NumericEntityTypeKindKey"/>. Built like the date and combo box adapters.
    /// </summary>
    [Serializable]
    [DashboardFilterMetadata("Number")]
    public sealed class NumericDashboardFilterPropertiesAdapter : DashboardFilterPropertiesAdapter
    {
        public NumericDashboardFilterPropertiesAdapter()
        {
            Properties[NumericEntityTypeKindKey] = EntityTypeKind.Int32;
        }

        public string NumericEntityTypeKindKey
        {
            get { return "NumericEntityTypeKind"; }
        }

        public override string MetadataTypeDefault
        {
            get { return "Numeric"; }
        }

        public override string Category
        {
            get { return "Number"; }
        }

        public override string CategoryDisplayText
        {
            get { return "Number"; }
        }

        public override string Title
        {
            get { return "Number Filter Properties"; }
        }

        public override void GetPropertiesFromFilter(DashboardFilter filter)
        {
            base.GetPropertiesFromFilter(filter);
            Properties[NumericEntityTypeKindKey] = ((NumericDashboardFilter)filter).NumericType;
        }

        public override void AdaptFilter(DashboardFilter filter)
        {
            if (Properties.ContainsKey(NumericEntityTypeKindKey) && Properties[NumericEntityTypeKindKey] != null)
            {
                ((NumericDashboardFilter)filter).NumericType = (EntityTypeKind)Enum.Parse(typeof(EntityTypeKind), Properties[NumericEntityTypeKindKey].ToString());
            }
        }
    }
}
