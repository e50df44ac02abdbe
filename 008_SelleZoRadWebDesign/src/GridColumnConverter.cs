/*
 * Base of the column converters. It builds a GridTemplateColumn that reproduces a typed grid
 * column's header, filter, sorting, layout and edit-form settings, then fills the item and edit
 * templates from markup the subclass supplies. A caller constructs a converter for one column and
 * calls GetTemplateColumn; each override calls the base first and then adds fields for its own
 * type. The markup is parsed at design time through the designer host taken from the owning grid's
 * site, and a failed parse leaves the template null instead of throwing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

using SelleZo.Rad.Web.UI;  

namespace SelleZo.Rad.Web.Design
{
    public abstract class GridColumnConverter
    {
        /// <summary>
        /// Column has a private setter and is set only here, so it stays fixed for the converter's
        /// lifetime.
        /// </summary>
        public GridColumnConverter(GridColumn column)
        {
            Column = column;
        }

        public virtual GridTemplateColumn GetTemplateColumn()
        {
            GridTemplateColumn newColumn = new GridTemplateColumn();

            // Only settings common to every GridColumn are copied here. Data fields and options
            // specific to one column type are left to the overriding subclasses.
            newColumn.UniqueName = Column.UniqueName;
            newColumn.HeaderText = Column.HeaderText;
            newColumn.HeaderImageUrl = Column.HeaderImageUrl;
            newColumn.HeaderTooltip = Column.HeaderTooltip;
            newColumn.HeaderAbbr = Column.HeaderAbbr;
            newColumn.HeaderAxis = Column.HeaderAxis;
            newColumn.SortedBackColor = Column.SortedBackColor;

            newColumn.CurrentFilterValue = Column.CurrentFilterValue;
            newColumn.AndCurrentFilterValue = Column.AndCurrentFilterValue;
            newColumn.CurrentFilterFunction = Column.CurrentFilterFunction;
            newColumn.AndCurrentFilterFunction = Column.AndCurrentFilterFunction;
            newColumn.FilterDelay = Column.FilterDelay;
            newColumn.ShowFilterIcon = Column.ShowFilterIcon;
            newColumn.FilterListOptions = Column.FilterListOptions;
            newColumn.AutoPostBackOnFilter = Column.AutoPostBackOnFilter;
            newColumn.FilterImageToolTip = Column.FilterImageToolTip;
            newColumn.FilterControlToolTip = Column.FilterControlToolTip;
            newColumn.FilterControlWidth = Column.FilterControlWidth;
            newColumn.FilterControlAltText = Column.FilterControlAltText;
            newColumn.FilterImageUrl = Column.FilterImageUrl;
            newColumn.SortAscImageUrl = Column.SortAscImageUrl;
            newColumn.SortDescImageUrl = Column.SortDescImageUrl;
            newColumn.FilterTemplate = Column.FilterTemplate;

            newColumn.FooterText = Column.FooterText;
            newColumn.SortExpression = Column.SortExpression;
            newColumn.GroupByExpression = Column.GroupByExpression;
            newColumn.ShowSortIcon = Column.ShowSortIcon;

            newColumn.Visible = Column.Visible;
            newColumn.Display = Column.Display;
            newColumn.Resizable = Column.Resizable;
            newColumn.Reorderable = Column.Reorderable;
            newColumn.Groupable = Column.Groupable;
            newColumn.HeaderButtonType = Column.HeaderButtonType;
            newColumn.OrderIndex = Column.OrderIndex;

            newColumn.EditFormColumnIndex = Column.EditFormColumnIndex;
            newColumn.EditFormHeaderTextFormat = Column.EditFormHeaderTextFormat;

            newColumn.DataType = Column.DataType;

            // GetTemplateMarkup(false) gives the view template and GetTemplateMarkup(true) gives
            // the edit template. Each result passes through CreateTemplateFromMarkup, so either
            // template may end up null.
            newColumn.ItemTemplate = CreateTemplateFromMarkup(GetTemplateMarkup(false));

            newColumn.EditItemTemplate = CreateTemplateFromMarkup(GetTemplateMarkup(true));

            return newColumn;
        }

        /// <summary>
        /// Returns null both for empty markup and for markup that fails to parse. Any exception
        /// from the service lookup or from parsing is caught, including one raised when the grid
        /// has no site.
        /// </summary>
        private ITemplate CreateTemplateFromMarkup(string markup)
        {
            if (!string.IsNullOrEmpty(markup))
            {
                ITemplate template;
                try
                {
                    // The designer host is taken from the owning grid's site, and ParseTemplate
                    // uses it to parse the markup in the design-time context.
                    template = ControlParser.ParseTemplate(
                        (IDesignerHost)(Column.Owner.OwnerGrid.Site.GetService(typeof(IDesignerHost)))
                        , markup, null);
                }
                catch (Exception)
                {
                    template = null;
                }

                return template;
            }

            return null;
        }

        public GridColumn Column
        {
            get;
            private set;
        }

        /// <summary>
        /// Subclasses return the markup for the view template (false) or the edit template (true);
        /// a null or empty result gives no template.
        /// </summary>
        protected abstract string GetTemplateMarkup(bool isEditTemplate);
    }
}
