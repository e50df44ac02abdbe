namespace SelleZo.Sequence.Forms.Web.UI.Design.Controls
{
    using System;
    using System.ComponentModel.Design;
    using System.Web.UI;
    using System.Web.UI.Design;

    /// <summary>
    /// Serves as a base for classes that provide specialized <see cref="GridTemplateColumn" /> generation via
    /// generating the appropriate controls for the <see cref="GridTemplateColumn.ItemTemplate" /> and <see cref="GridTemplateColumn.EditItemTemplate" />.
    /// </summary>
    public abstract class GridColumnConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridColumnConverter" /> class for the specified <see cref="GridDataBoundColumn" />.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="host">An <see cref="IDesignerHost" /> that provides access to the environment in which the <see cref="GridColumn" /> resides.</param>
        public GridColumnConverter(Rad.Web.UI.GridColumn column, IDesignerHost host)
        {
            this.Column = column;
            this.host = host;
        }

        /// <summary>
        /// Converts the <see cref="GridColumn" /> into a <see cref="GridTemplateColumn" />.
        /// </summary>
        /// <returns>The converted <see cref="GridTemplateColumn" />.</returns>
        public virtual Sequence.Forms.Web.UI.Controls.GridTemplateColumn GetTemplateColumn()
        {
            // Only the shared header, filter, sort and layout settings are copied here; subclasses
            // add their own data field and filtering settings.
            var templateColumn = new Sequence.Forms.Web.UI.Controls.GridTemplateColumn();

            templateColumn.UniqueName = this.Column.UniqueName;
            templateColumn.HeaderText = this.Column.HeaderText;
            templateColumn.HeaderImageUrl = this.Column.HeaderImageUrl;
            templateColumn.HeaderTooltip = this.Column.HeaderTooltip;
            templateColumn.HeaderAbbr = this.Column.HeaderAbbr;
            templateColumn.HeaderAxis = this.Column.HeaderAxis;
            templateColumn.SortedBackColor = this.Column.SortedBackColor;
            templateColumn.CurrentFilterValue = this.Column.CurrentFilterValue;
            templateColumn.AndCurrentFilterValue = this.Column.AndCurrentFilterValue;
            templateColumn.CurrentFilterFunction = this.Column.CurrentFilterFunction;
            templateColumn.AndCurrentFilterFunction = this.Column.AndCurrentFilterFunction;
            templateColumn.FilterDelay = this.Column.FilterDelay;
            templateColumn.ShowFilterIcon = this.Column.ShowFilterIcon;
            templateColumn.FilterListOptions = this.Column.FilterListOptions;
            templateColumn.AutoPostBackOnFilter = this.Column.AutoPostBackOnFilter;
            templateColumn.FilterImageToolTip = this.Column.FilterImageToolTip;
            templateColumn.FilterControlToolTip = this.Column.FilterControlToolTip;
            templateColumn.FilterControlWidth = this.Column.FilterControlWidth;
            templateColumn.FilterControlAltText = this.Column.FilterControlAltText;
            templateColumn.FilterImageUrl = this.Column.FilterImageUrl;
            templateColumn.SortAscImageUrl = this.Column.SortAscImageUrl;
            templateColumn.SortDescImageUrl = this.Column.SortDescImageUrl;
            templateColumn.FilterTemplate = this.Column.FilterTemplate;
            templateColumn.FooterText = this.Column.FooterText;
            templateColumn.SortExpression = this.Column.SortExpression;
            templateColumn.GroupByExpression = this.Column.GroupByExpression;
            templateColumn.ShowSortIcon = this.Column.ShowSortIcon;
            templateColumn.Visible = this.Column.Visible;
            templateColumn.Display = this.Column.Display;
            templateColumn.Resizable = this.Column.Resizable;
            templateColumn.Reorderable = this.Column.Reorderable;
            templateColumn.Groupable = this.Column.Groupable;
            templateColumn.HeaderButtonType = this.Column.HeaderButtonType;
            templateColumn.OrderIndex = this.Column.OrderIndex;
            templateColumn.EditFormColumnIndex = this.Column.EditFormColumnIndex;
            templateColumn.EditFormHeaderTextFormat = this.Column.EditFormHeaderTextFormat;
            // The templates are built last, after all settings are copied, and each subclass's
            // markup is parsed once for display and once for edit.
            templateColumn.DataType = this.Column.DataType;

            templateColumn.ItemTemplate = this.CreateTemplateFromMarkup(this.GetTemplateMarkup(false));
            templateColumn.EditItemTemplate = this.CreateTemplateFromMarkup(this.GetTemplateMarkup(true));

            return templateColumn;
        }

        private ITemplate CreateTemplateFromMarkup(string markup)
        {
            // Empty markup gives a null template, for example the image column's edit template.
            if (!String.IsNullOrEmpty(markup))
            {
                ITemplate template = null;

                try
                {
                    // Parsing uses the designer host so that tag prefixes such as sq and asp
                    // resolve as they do on the page.
                    template = ControlParser.ParseTemplate(this.host, markup);
                }
                catch (Exception)
                {
                    // A parse failure is swallowed and leaves the template null, so broken markup
                    // drops that template without raising an error.
                    template = null;
                }

                return template;
            }

            return null;
        }

        #region Public Members

        /// <summary>
        /// Gets the column.
        /// </summary>
        /// <value>The column.</value>
        public Rad.Web.UI.GridColumn Column { get; private set; }

        #endregion

        /// <summary>
        /// Converts a TemplateColumn in the designer code chosen by the user
        /// into an ASP.NET server control using server-side syntax.
        /// </summary>
        /// <param name="isEditTemplate">Determines whether to return the edit template markup or item template markup.</param>
        /// <returns>
        /// A concatenation of all the bound Web server control declarations in
        /// the GridBoundColumn, in server-side syntax.
        /// </returns>
        protected abstract string GetTemplateMarkup(bool isEditTemplate);

        private IDesignerHost host;
    }
}
