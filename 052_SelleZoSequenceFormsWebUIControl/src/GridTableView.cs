using System;
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Drawing.Design;
using System.Globalization;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Grid.Export;
using System.Collections.Generic;
using System.Linq.Expressions;
 

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
	/// <summary>
	/// Provides properties for configuring and processing a data-bound view in a Sequence RadGrid.
	/// </summary>
	public class GridTableView : Rad.Web.UI.GridTableView
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="GridTableView"/> class.
        /// </summary>
        public GridTableView()
            : base()
        { }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GridTableView"/> class.
        /// </summary>
        /// <param name="ownerGrid">The owner Grid.</param>
        public GridTableView(Grid ownerGrid)
            : base(ownerGrid)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridTableView"/> class.
        /// </summary>
        /// <param name="ownerGrid">The owner Grid.</param>
        /// <param name="isTrackingViewState">Specifies whether view state is enabled.</param>
        public GridTableView(Grid ownerGrid, bool isTrackingViewState)
            : base(ownerGrid, isTrackingViewState)
        { }
 
        /// <summary>
        /// This exposes the protected ChildControlsCreated flag to code in this assembly.
        /// </summary>
        internal bool ChildControlsCreatedInternal
        {
            get { return base.ChildControlsCreated; }
        }

		/// <summary>
		/// Specifies the horizontal directionality of the data within the cells of the Grid item.
		/// </summary>
		/// <value>The direction.</value>
		public override GridTableTextDirection Dir
		{
			get
			{
                // A direction stored in view state takes precedence; only when none is stored is
                // it derived from the owner grid's culture.
                object savedDir = ViewState["gtv_dir"];
                if (savedDir != null)
                {
                    return (GridTableTextDirection)savedDir;
                }
				
				// Without an owner grid there is no culture to consult, so the direction falls
				// back to left-to-right.
				if (OwnerGrid != null)
				{
					if (OwnerGrid.Culture.TextInfo.IsRightToLeft)
					{
						return GridTableTextDirection.RTL;
					}
					else
					{
						return GridTableTextDirection.LTR;
					}
				}
				else
				{
					return GridTableTextDirection.LTR;
				}
			}
			set
			{
                base.Dir = value;
			}
		}

        /// <summary>
        /// Creates the column collection.
        /// </summary>
        /// <param name="columns">The columns.</param>
        /// <returns>The new created GridColumnCollection.</returns>
        protected override Rad.Web.UI.GridColumnCollection CreateColumnCollection(ArrayList columns)
        {
            return new GridColumnCollection(this, columns);
        }

        /// <summary>
        /// Creates the table view collection.
        /// </summary>
        /// <returns>The new created GridTableViewCollection.</returns>
        protected override Rad.Web.UI.GridTableViewCollection CreateTableViewCollection()
        {
            return base.CreateTableViewCollection();
        }

        /// <summary>
        /// Creates the table view.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="isTrackingViewState">Specifies whether view state is enabled.</param>
        /// <returns>The new created GridTableView.</returns>
        protected override Rad.Web.UI.GridTableView CreateTableView(Rad.Web.UI.RadGrid owner, bool isTrackingViewState)
        {
            // The owner must be a Grid; any other RadGrid makes this cast throw
            // InvalidCastException.
            return new GridTableView((Grid)owner, isTrackingViewState);
        }

        /// <summary>
        /// Gets or sets the command item display.
        /// </summary>
        /// <value>The command item display.</value>
        [DefaultValue(GridCommandItemDisplay.Top)]
        public override GridCommandItemDisplay CommandItemDisplay
        {
            get
            {
                // A missing entry means Top. This must match the DefaultValue attribute, or the
                // designer would treat the wrong value as the default.
                object gcidObj = ViewState["_gcid"];
                if (gcidObj == null)
                {
                    gcidObj = GridCommandItemDisplay.Top;
                }
                return (GridCommandItemDisplay)gcidObj;
            }
            set
            {
                base.CommandItemDisplay = value;
            }
        }

        protected internal override void CreateItems(IEnumerator enumerator, GridColumn[] columns, ControlCollection controls)
        {
            bool parentGroupExpanded = true;
            string parentGroupIndex = "";
            int groupLevel = 0;

            GridItemBuilder itemBuilder = new GridItemBuilder(this, enumerator, columns, controls);
            // Building starts at the top level: group level zero, no parent group index, and the
            // parent treated as expanded.
            GridGroupingContext itemBuilderContext = new GridGroupingContext();
            itemBuilderContext.groupLevel = groupLevel;
            itemBuilderContext.parentGroupIndex = parentGroupIndex;
            itemBuilderContext.parentGroupExpanded = parentGroupExpanded;
            itemBuilder.CreateItems(itemBuilderContext);

            // This runs after the builder so the group header items already exist when their
            // continue text is set. It applies only when every LINQ grouping condition holds and a
            // helper is present.
            if (OwnerGrid.EnableLinqExpressions && EnableLinqGrouping &&
                GroupByExpressions.Count > 0 && _shouldUseLinqGrouping && LinqGroupingHelper != null) 
            {
                LinqGroupingHelper.SetGroupHeaderItemsContinueText();
            }
        }


        protected override Rad.Web.UI.GridEditFormInsertItem CreateGridEditFormInsertItem(Rad.Web.UI.GridTableView ownerTableView)
		{
			return new GridEditFormInsertItem(ownerTableView);
		}

        internal override GridEnumerableBase ResolvedDataSource
        {
            get
            {
                // The source is resolved once and cached, so PrepareDataSource runs only on the
                // first access after the cache is empty.
                if (_resolvedDataSource == null)
                {
                    if (UseDataSource)
                    {
                        _resolvedDataSource = GridDataSourceHelper.GetResolvedDataSource(
                            this,
                            CurrentDataSource,
                            DataMember,
                            this.OwnerGrid.GroupingSettings.CaseSensitive,
                            AutoGenerateColumns,
							Columns,
                            AdditionalDataFieldNames,
                            RetrieveAllDataFields,
                            EnableSplitHeaderText);
                    }
                    else
                    {
                        // When no data source is used, items are rebuilt from control state
                        // instead of rebinding.
                        _resolvedDataSource = new GridEnumerableFromViewState(ControlState);
                    }
                    // A failed resolution throws rather than caching null, so every later access
                    // retries the lookup.
                    if (_resolvedDataSource == null)
                    {
                        throw new GridException("Cannot resolve data source. DataMember: '" + DataMember + "'");
                    }
                    PrepareDataSource();
                }
                return _resolvedDataSource;
            }
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool useDataSource)
        {
            return base.CreateChildControls(dataSource, useDataSource);
        }


        protected override void OnInit(EventArgs e)
        {
            base.OnInit (e);
            // The lookup yields null when the column is absent or is not a button column, and in
            // either case the text is left alone.
            GridButtonColumn deleteColumn = Columns.FindByUniqueNameSafe("AutoGeneratedDeleteColumn") as GridButtonColumn;
            if (deleteColumn != null)
            {
                // This replaces the delete column's text with the grid's localized text.
                deleteColumn.Text = OwnerGrid.Localization.DeleteColumnText;
            }
        }

        protected override Rad.Web.UI.Grid.Export.TableViewExporter CreateExporter()
        {
            return new Sequence.Forms.Web.UI.Grid.Export.TableViewExporter(this, OwnerGrid.ExportSettings);
        }

        internal override Rad.Web.UI.GridTableView.GridExportingHelper ExportingHelper
        {
            // Every table view returns the same shared helper instance.
            get { return SelleZo.Sequence.Forms.Web.UI.Controls.GridExportingHelper.Instance; }
        }
	}
}
