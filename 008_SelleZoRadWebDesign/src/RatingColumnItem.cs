using System;
using System.Linq;
using System.Text;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    class RatingColumnItem : ColumnItem
    {
        #region Additional Properties

        public string DataField { get; set; }

        public int ItemCount { get; set; }

        public RatingSelectionMode SelectionMode { get; set; }

        public RatingPrecision Precision { get; set; }

        public bool IsDirectionReversed { get; set; }

        public bool AllowRatingInViewMode { get; set; }

        #endregion

        /// <summary>
        /// These defaults match the values GetTemplateContent treats as implicit, so a freshly
        /// created item writes none of those attributes.
        /// </summary>
        public RatingColumnItem(GridRatingColumn ratingColumn)
            : base(ratingColumn, 16)
        {
            this.ItemCount = 5;
            this.SelectionMode = RatingSelectionMode.Continuous;
            this.Precision = RatingPrecision.Item;
            this.IsDirectionReversed = false;
            this.AllowRatingInViewMode = false;
        }

        /// <summary>
        /// A DataField of "Score" gives the header "Score"; a null or empty field gives "Rating
        /// Column".
        /// </summary>
        protected override string GetDefaultHeaderText()
        {
            if (!String.IsNullOrEmpty(this.DataField))
                return this.DataField;
            return "Rating Column";
        }

        public override bool CanBeTempletized
        {
            get
            {
                return true;
            }
        }

        public override GridTemplateColumn GetTemplateColumn(RadGrid radGrid)
        {
            GridTemplateColumn templateColumn = base.GetTemplateColumn(radGrid);
            // The cast throws if RuntimeColumn is not a GridRatingColumn.
            var columnToSerialize = (GridRatingColumn)this.RuntimeColumn;

            // View mode is read-only unless the column is editable and allows rating in view mode.
            // For example, ReadOnly false and AllowRatingInViewMode false gives a read-only item
            // template but an editable edit template.
            templateColumn.ItemTemplate = GetTemplate(radGrid, GetTemplateContent(columnToSerialize.ReadOnly || !columnToSerialize.AllowRatingInViewMode));
            // The edit template depends only on ReadOnly.
            templateColumn.EditItemTemplate = GetTemplate(radGrid, GetTemplateContent(columnToSerialize.ReadOnly));

            // These settings are copied from the runtime column, while the rating markup above
            // comes from this item's properties, so SaveColumnInfo or LoadColumnInfo must have
            // brought the two into line first.
            templateColumn.UniqueName = columnToSerialize.UniqueName;
            templateColumn.AllowFiltering = columnToSerialize.AllowFiltering;
            templateColumn.AutoPostBackOnFilter = columnToSerialize.AutoPostBackOnFilter;
            templateColumn.ColumnEditorID = columnToSerialize.ColumnEditorID;
            templateColumn.ConvertEmptyStringToNull = columnToSerialize.ConvertEmptyStringToNull;
            templateColumn.CurrentFilterFunction = columnToSerialize.CurrentFilterFunction;
            templateColumn.CurrentFilterValue = columnToSerialize.CurrentFilterValue;
            templateColumn.DataType = columnToSerialize.DataType;
            templateColumn.DataField = columnToSerialize.DataField;
            templateColumn.EditFormHeaderTextFormat = columnToSerialize.EditFormHeaderTextFormat;
            templateColumn.Display = columnToSerialize.Display;
            templateColumn.EditFormColumnIndex = columnToSerialize.EditFormColumnIndex;
            templateColumn.Groupable = columnToSerialize.Groupable;
            templateColumn.HeaderImageUrl = columnToSerialize.HeaderImageUrl;
            templateColumn.FilterImageUrl = columnToSerialize.FilterImageUrl;
            templateColumn.FilterListOptions = columnToSerialize.FilterListOptions;
            templateColumn.FooterText = columnToSerialize.FooterText;
            templateColumn.ForceExtractValue = columnToSerialize.ForceExtractValue;
            templateColumn.GroupByExpression = columnToSerialize.GroupByExpression;
            templateColumn.HeaderButtonType = columnToSerialize.HeaderButtonType;
            templateColumn.HeaderText = columnToSerialize.HeaderText;
            templateColumn.OrderIndex = columnToSerialize.OrderIndex;
            templateColumn.Reorderable = columnToSerialize.Reorderable;
            templateColumn.Resizable = columnToSerialize.Resizable;
            templateColumn.ShowSortIcon = columnToSerialize.ShowSortIcon;
            templateColumn.SortAscImageUrl= columnToSerialize.SortAscImageUrl;
            templateColumn.SortDescImageUrl = columnToSerialize.SortDescImageUrl;
            templateColumn.SortExpression = columnToSerialize.SortExpression;
            templateColumn.Visible = columnToSerialize.Visible;
            return templateColumn;
        }

        /// <summary>
        /// With DataField "Score", ItemCount 10 and the other properties at their defaults, plus
        /// ratingReadOnly true, this yields ID="Rating_Score", DbValue='&lt;%# Bind("Score")
        /// %&gt;', ItemCount="10" and ReadOnly="True" inside the RadRating tag.
        /// </summary>
        protected virtual string GetTemplateContent(bool ratingReadOnly)
        {
            StringBuilder templateContent = new StringBuilder();
            templateContent.Append("<telerik:RadRating runat=\"server\" ");
            // The ID is written even when DataField is empty, giving "Rating_".
            templateContent.Append(String.Format("ID=\"Rating_{0}\" ", this.DataField));
            // Without a data field no two-way Bind expression is emitted, so the rating is not
            // bound to data.
            if (!String.IsNullOrEmpty(this.DataField))
                templateContent.Append(String.Format("DbValue='<%# Bind(\"{0}\") %>' ", this.DataField));
            if (ItemCount != 5)
                templateContent.Append(String.Format("ItemCount=\"{0}\" ", ItemCount.ToString()));
            if (SelectionMode != RatingSelectionMode.Continuous)
                templateContent.Append(String.Format("SelectionMode=\"{0}\" ", SelectionMode.ToString()));
            if (Precision != RatingPrecision.Item)
                templateContent.Append(String.Format("Precision=\"{0}\" ", Precision.ToString()));
            if (IsDirectionReversed)
                templateContent.Append("IsDirectionReversed=\"True\" ");
            if (ratingReadOnly)
                templateContent.Append("ReadOnly=\"True\" ");
            templateContent.Append("></telerik:RadRating>");
            return templateContent.ToString();
        }

        /// <summary>
        /// Runs the base load first, then overwrites this item's rating properties with the runtime
        /// column's values.
        /// </summary>
        public override void LoadColumnInfo()
        {
            base.LoadColumnInfo();
            GridRatingColumn ratingColumn = (GridRatingColumn)this.RuntimeColumn;
            this.DataField = ratingColumn.DataField;
            this.ItemCount = ratingColumn.ItemCount;
            this.SelectionMode = ratingColumn.SelectionMode;
            this.Precision = ratingColumn.Precision;
            this.IsDirectionReversed = ratingColumn.IsDirectionReversed;
            this.AllowRatingInViewMode = ratingColumn.AllowRatingInViewMode;
        }

        /// <summary>
        /// The reverse of LoadColumnInfo: it saves the base settings, then pushes the rating
        /// properties onto the runtime column.
        /// </summary>
        public override void SaveColumnInfo()
        {
            base.SaveColumnInfo();
            GridRatingColumn ratingColumn = (GridRatingColumn)this.RuntimeColumn;
            ratingColumn.DataField = this.DataField;
            ratingColumn.ItemCount = this.ItemCount;
            ratingColumn.SelectionMode = this.SelectionMode;
            ratingColumn.Precision = this.Precision;
            ratingColumn.IsDirectionReversed = this.IsDirectionReversed;
            ratingColumn.AllowRatingInViewMode = this.AllowRatingInViewMode;
        }
    }
}
