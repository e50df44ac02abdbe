/*
 * Adds a "Rating Column" entry to the available columns; choosing it creates a RatingColumnItem
 * loaded from a new GridRatingColumn.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RatingColumnNode : AvailableColumnNode
    {
        public RatingColumnNode()
            : base("Rating Column", 16)
        {
        }

        public override ColumnItem CreateColumn()
        {
            RatingColumnItem column = new RatingColumnItem(new GridRatingColumn());
            column.LoadColumnInfo();
            return column;
        }
    }
}
