/*
 * Converts a rating column into a template column whose item and edit templates each hold one
 * RadRating control. GetTemplateColumn copies DataField and AllowFiltering across.
 * GetTemplateMarkup writes only the attributes that differ from the values treated as defaults
 * here: five items, Continuous selection, Item precision and normal direction.
 */
namespace SelleZo.Rad.Web.Design 
{
    using System;
    using System.Text;
    using SelleZo.Rad.Web.UI;

    public class RatingColumnConverter : GridColumnConverter
    {
        #region Constructors
        public RatingColumnConverter(GridRatingColumn column)
        :base(column)
		{
		}
        #endregion // Constructors

        #region Overrides
        public override GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn column = base.GetTemplateColumn();

            // Copying DataField and AllowFiltering gives the converted column the same binding
            // field and filtering setting as the rating column.
            column.DataField = this.RatingColumn.DataField;
            column.AllowFiltering = this.RatingColumn.AllowFiltering;

            return column;
        }
        protected override string GetTemplateMarkup(bool isEditTemplate)
        {
            // The ID is "Rating_" plus DataField, e.g. Rating_Score. It is written even when
            // DataField is empty, giving just "Rating_".
            StringBuilder markupBuilder = new StringBuilder();

            // Begining of Tag
            markupBuilder.Append("<telerik:RadRating runat=\"server\" ");

            // Id
            markupBuilder.Append(String.Format("ID=\"Rating_{0}\" ", RatingColumn.DataField));
         
            // DataBinding
            if(!String.IsNullOrEmpty(this.RatingColumn.DataField))
            {
                // Edit mode binds two-way with Bind, and view mode reads with Eval, e.g.
                // DbValue='<%# Bind("Score") %>'.
                string bindMethod = isEditTemplate ? "Bind" : "Eval";
                // Each attribute written below ends with a space so the next one can follow
                // directly. ReadOnly is set when the column is read-only, or in view mode when
                // AllowRatingInViewMode is false. As a result, a view-mode rating can be clicked
                // only when that flag is true and ReadOnly is false.
                markupBuilder.Append(String.Format("DbValue='<%# {1}(\"{0}\") %>' ", RatingColumn.DataField, bindMethod));
            }

            // Item Count
            if(this.RatingColumn.ItemCount != 5)
                markupBuilder.Append(String.Format("ItemCount=\"{0}\" ", this.RatingColumn.ItemCount.ToString()));

            // Selection Mode
            if (this.RatingColumn.SelectionMode != RatingSelectionMode.Continuous)
                markupBuilder.Append(String.Format("SelectionMode=\"{0}\" ", this.RatingColumn.SelectionMode.ToString()));

            // Precision
            if (this.RatingColumn.Precision != RatingPrecision.Item)
                markupBuilder.Append(String.Format("Precision=\"{0}\" ", this.RatingColumn.Precision.ToString()));

            // Direction
            if (this.RatingColumn.IsDirectionReversed)
                markupBuilder.Append("IsDirectionReversed=\"True\" ");

            // ReadOnly
            if (this.RatingColumn.ReadOnly || (!isEditTemplate && !this.RatingColumn.AllowRatingInViewMode))
                markupBuilder.Append("ReadOnly=\"True\" ");

            // End of Tag
            markupBuilder.Append("></telerik:RadRating>");

            return markupBuilder.ToString();
        }
        #endregion // Overrides

        #region Properties
        protected GridRatingColumn RatingColumn
        {
            get { return (GridRatingColumn)this.Column; }
        }
        #endregion // Properties
    }
}
