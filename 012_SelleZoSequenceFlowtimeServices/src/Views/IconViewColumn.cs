/*
 * A fixed icon column named "Icon". It is always visible, reports type Icon, renders a fixed span
 * template and falls back to a width of 40 pixels when no width was set. The setters for
 * ColumnType and Template ignore their values.
 */
using System.Web.UI.WebControls;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class IconViewColumn : CustomViewColumn
    {
        public IconViewColumn()
            : base("Icon")
        {
        }

        [DataMember]
        public override bool Visible
        {
            get
            {
                return true;
            }
            set
            {
                base.Visible = value;
            }
        }

        [DataMember]
        public override ViewColumnType ColumnType
        {
            get
            {
                return ViewColumnType.Icon;
            }
            set
            {
            }
        }

        [DataMember]
        public override string Template
        {
            get
            {
                // Always this markup, whatever was assigned.
                return "<span class='k-grid-icon-column'></span>";
            }
            set
            {
            }
        }

        [DataMember]
        public override Unit Width
        {
            get
            {
                // An unset width equals Unit.Empty, so a column loaded without a Width attribute
                // renders at 40px; any width that was set wins.
                if (base.Width == Unit.Empty)
                {
                    return Unit.Pixel(40);
                }
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }
    }
}
