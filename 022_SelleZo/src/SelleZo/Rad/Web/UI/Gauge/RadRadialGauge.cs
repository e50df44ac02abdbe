/*
 * Round gauge control that exposes one scale and one pointer as inner properties, so page markup
 * fills their settings inside the control's tag; its embedded skin is named RadialGauge.
 */
using System.ComponentModel;
using System.Web.UI;
using SelleZo.Rad.Web.UI.Gauge;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A round gauge: a scale and a pointer showing a value on it.</summary>
    [EmbeddedSkin("RadialGauge")]
    public class RadRadialGauge : RadWebControl
    {
        /// <summary>
        /// Readonly and created with the control, so Scale and Pointer always return the same
        /// objects.
        /// </summary>
        private readonly RadialScale scale = new RadialScale();
        private readonly RadialPointer pointer = new RadialPointer();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadialScale Scale
        {
            get { return scale; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RadialPointer Pointer
        {
            get { return pointer; }
        }
    }
}
