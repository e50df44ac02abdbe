using System.ComponentModel;
using System.Drawing;
using System.Web.UI;

namespace SelleZo.Rad.Web.UI.Gauge
{
    /// <summary>A gauge's scale: its range, the steps of its minor and major ticks, and its direction.</summary>
    public abstract class ScaleBase
    {
        [DefaultValue(typeof(decimal), "0")]
        public decimal Min { get; set; }

        [DefaultValue(typeof(decimal), "100")]
        public decimal Max { get; set; } = 100;

        /// <summary>Null leaves the step to the gauge.</summary>
        [DefaultValue(null)]
        public decimal? MinorUnit { get; set; }

        [DefaultValue(null)]
        public decimal? MajorUnit { get; set; }

        [DefaultValue(false)]
        public bool Reverse { get; set; }
    }

    public class RadialScale : ScaleBase
    {
    }

    /// <summary>The circle at the pointer's pivot.</summary>
    public class RadialPointerCap
    {
        [DefaultValue(null)]
        public float? Size { get; set; }

        public Color Color { get; set; } = Color.Empty;
    }

    public class RadialPointer
    {
        private readonly RadialPointerCap cap = new RadialPointerCap();

        [DefaultValue(null)]
        public decimal? Value { get; set; }

        public Color Color { get; set; } = Color.Empty;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadialPointerCap Cap
        {
            get { return cap; }
        }
    }
}
