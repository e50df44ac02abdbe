/*
 * A fixed menu column named "Menu", shaped like IconViewColumn. It is always visible, reports type
 * Menu, uses a fixed menu-button span as its template and has a default width of 30 pixels. The
 * setters for Template and ColumnType ignore their values.
 */
using System.Web.UI.WebControls;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class MenuViewColumn : CustomViewColumn
    {
        #region Constructors

        public MenuViewColumn()
            : base("Menu")
        {
        }
        #endregion

        #region Properties

        [DataMember]
        public override bool Visible
        {
            get
            {
                // Always true; the stored value is not read back here.
                return true;
            }
            set
            {
                base.Visible = value;
            }
        }

        [DataMember]
        public override Unit Width
        {
            get
            {
                // The width falls back to 30px only while it is unset; a width from the column
                // definition, such as "80px", is returned as set.
                if (base.Width == Unit.Empty)
                {
                    return Unit.Pixel(30);
                }
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

        [DataMember]
        public override string Template
        {
            get
            {
                return "<span class='k-grid-menu-button'></span>";
            }
            set
            {
            }
        }

        [DataMember]
        public override ViewColumnType ColumnType
        {
            get
            {
                return ViewColumnType.Menu;
            }
            set
            {
            }
        }

        #endregion
    }
}
