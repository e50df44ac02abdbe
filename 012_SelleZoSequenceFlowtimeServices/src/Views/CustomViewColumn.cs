/*
 * A column with no data binding, identified only by its name; it always reports itself as visible
 * and of type Custom.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public class CustomViewColumn : ViewColumn
    {
        #region Constructors

        public CustomViewColumn()
        {
        }

        public CustomViewColumn(string name)
            : base(name)
        {
        }
        #endregion

        #region Properties

        [DataMember]
        public override bool Visible
        {
            get
            {
                // Always true; a value that is set goes to the base but is not read here.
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
                return ViewColumnType.Custom;
            }
            // Ignored; the column type stays fixed at Custom.
            set
            {
            }
        }

        #endregion
    }
}
