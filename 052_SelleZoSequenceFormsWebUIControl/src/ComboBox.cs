/*
 * RadComboBox tuned for EntityDataSourceView data during automatic load-on-demand callbacks.
 * CreateDataSourceSelectArguments, OnDataBinding and OnDataSourceViewSelectCallback work together.
 * A view that can filter receives FilterText directly. A view that cannot has all rows requested,
 * then filtered and paged in memory. When the view cannot count rows, end-of-items and the
 * more-results message are derived from the size of the returned page. After binding, an optional
 * empty item can be put first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Forms.ComponentModel;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxBitmap(typeof(ComboBox), "Toolbox.ComboBox.png")]
    [ToolboxData("<{0}:ComboBox runat=\"server\"></{0}:ComboBox>")]
    [global::SelleZo.Sequence.Forms.ComponentModel.FormElementDesignerProvider(
        "SelleZo.Sequence.Forms.Web.UI.Design.Controls.Adapters.ComboBoxDesignerAdapterProvider, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    [Designer("SelleZo.Sequence.Forms.Web.UI.Design.Controls.ComboBoxDesigner, SelleZo.Sequence.Forms.Web.UI.Design.v8, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1")]
    public class ComboBox : RadComboBox
    {
        /// <summary>
        /// A missing view-state entry reads as true, so filtering stays on until explicitly set to
        /// false.
        /// </summary>
        [DefaultValue(true)]
        [Bindable(false), Category("Behavior")]
        public bool AllowCustomFiltering
        {
            get
            {
                object o = this.ViewState["AllowCustomFiltering"];
                return o == null || (bool)o;
            }
            set
            {
                this.ViewState["AllowCustomFiltering"] = value;
            }
        }


        [DefaultValue(false)]
        [Bindable(false)]
        [Category("Data")]
        public bool AutoInsertEmptyItem
        {
            get
            {
                // A missing entry reads as false, so no empty item is added unless requested.
                object stored = this.ViewState["AutoInsertEmptyItem"];
                return ((stored != null) && ((bool)stored));
            }
            set
            {
                this.ViewState["AutoInsertEmptyItem"] = value;
            }
        }

        [Category("Data")]
        [Bindable(false)]
        [DefaultValue((string)null)]
        public string EmptyItemText
        {
            get
            {
                // Null until set; it becomes the text of the inserted empty item.
                return (string)this.ViewState["EmptyItemText"];
            }
            set
            {
                this.ViewState["EmptyItemText"] = value;
            }
        }

        [Category("Data")]
        [Bindable(false)]
        [DefaultValue((string)null)]
        public string EmptyItemValue
        {
            get
            {
                return (string)this.ViewState["EmptyItemValue"];
            }
            set
            {
                this.ViewState["EmptyItemValue"] = value;
            }
        }

        protected internal override bool UIReadOnly
        {
            get
            {
                // Example: with load on demand enabled, AllowCustomText false and
                // AllowCustomFiltering false, the box is read-only even when the base reports it
                // editable.
                return base.UIReadOnly || (this.LoadOnDemandIsEnabled && !AllowCustomText && !AllowCustomFiltering);
            }
        }

        protected internal override ControlItem CreateItem()
        {
            return new ComboBoxItem();
        }

        public override void DataBind()
        {
            // In a load-on-demand callback with custom filtering off, FilterText is cleared before
            // binding, so the typed text never narrows the items returned.
            if (IsCallback && EnableAutomaticLoadOnDemand)
                if (!this.AllowCustomFiltering)
                    this.FilterText = string.Empty;

            base.DataBind();
        }

        protected override DataSourceSelectArguments CreateDataSourceSelectArguments()
        {
            var args = base.CreateDataSourceSelectArguments();

            // Arguments change only for callbacks that page their results (more-results box or
            // virtual scrolling) over a non-table-query entity view.
            if (base.IsCallback && EnableAutomaticLoadOnDemand
                && (ShowMoreResultsBox || base.EnableVirtualScrolling))
            {
                var view = GetData() as EntityDataSourceView;
                if (view != null && !view.IsTableQuery)
                {
                    // Without a count from the view, the select callback estimates the end of
                    // items from the size of the returned page.
                    if (!view.CanRetrieveTotalRowCount)
                        args.RetrieveTotalRowCount = false;

                    // If the view cannot perform the filter and the FilterText has a value, this must request all data to perform the filter in memory in the next step.
                    if (!view.CanFilter && !string.IsNullOrEmpty(this.FilterText))
                    {
                        // Paging is then redone in memory by GetNextItems once the rows have been
                        // filtered.
                        args.StartRowIndex = 0;
                        args.MaximumRows = 0;
                    }
                }
            }

            return args;
        }

        protected override void OnDataBinding(EventArgs e)
        {
            if (IsCallback && EnableAutomaticLoadOnDemand)
            {
                var view = GetData() as EntityDataSourceView;
                // The filter is set before base binding runs the query. Views that cannot filter
                // get nothing here and are filtered later in the select callback.
                if (view != null && !view.IsTableQuery && view.CanFilter)
                    view.Filter = this.FilterText;
            }

            base.OnDataBinding(e);
        }

        protected override void OnDataBound(EventArgs e)
        {
            // StartRowIndex 0 limits the empty item to the first page, so later load-on-demand
            // pages add no duplicates. The item goes in at index 0, ahead of the data items
            // already bound.
            if (this.AutoInsertEmptyItem && ((this.IsCallback && this.LoadOnDemandIsEnabled) || !this.IsCallback) && this.SelectArguments.StartRowIndex == 0)
            {
                ComboBoxItem item = (ComboBoxItem)CreateItem();
                item.Text = this.EmptyItemText;
                item.Value = this.EmptyItemValue;
                this.Items.Insert(0, item);
            }
            base.OnDataBound(e);
        }

        protected override void OnDataSourceViewSelectCallback(IEnumerable data)
        {
            if (base.IsCallback && EnableAutomaticLoadOnDemand)
            {
                var view = GetData() as EntityDataSourceView;
                if (view != null && !view.IsTableQuery)
                {
                    // Perform the filter in memory
                    if (!view.CanFilter && !string.IsNullOrEmpty(this.FilterText))
                    {
                        data = FilterData(data, FilterText);
                        ComboBoxInMemoryEnumerableHelper helper = new ComboBoxInMemoryEnumerableHelper();
                        // Counted after FilterData, so totals and end-of-items reflect the
                        // filtered rows rather than everything the view returned.
                        int nTotalRows = helper.GetCount(data);
                        if (this.ShowMoreResultsBox)
                            this.SetShowMoreResultsMessage(nTotalRows);

                        // If the EnableVirtualScrolling is enabled, we must set the RadComboBox OnClientItemsRequested event to EndOfItems property in TRUE so the client stops to perform callbacks.
                        if (this.ShowMoreResultsBox || this.EnableVirtualScrolling)
                        {
                            // Set before GetNextItems trims the data, so it uses the full filtered
                            // count.
                            this.SetEndOfItems(nTotalRows);

                            // Get the next N rows
                            data = GetNextItems(data, helper);
                        }

                        // Binding here and returning skips the base callback, so the data is not
                        // processed a second time.
                        this.PerformDataBinding(data);
                        return;
                    }

                    if (!view.CanRetrieveTotalRowCount)
                    {
                        if (this.ShowMoreResultsBox || this.EnableVirtualScrolling)
                        {
                            var helper = new ComboBoxInMemoryEnumerableHelper();
                            // Example: with ItemsPerRequest 10 and NumberOfItems 20, a full page
                            // of 10 rows passes 31 (20 + 10 + 1) to SetEndOfItems, while 7 rows
                            // pass 0.
                            int count = helper.GetCount(data);
                            if (this.ShowMoreResultsBox)
                            {
                                // If the data source view cannot retrieve the totalRowCount and it is a filter request with no items.
                                if (count == 0)
                                    this.SetShowMoreResultsMessage(0);
                                else if (count < this.ItemsPerRequest)
                                    this.SetShowNoMoreResultsMessageWithoutTotalRowCount();
                                else
                                    this.SetShowMoreResultsMessageWithoutTotalRowCount();
                            }

                            // The request is the last request when the number of returned rows is smaller then the ItemsPerRequest property value.
                            if (count < this.ItemsPerRequest)
                                this.SetEndOfItems(0);
                            else
                                this.SetEndOfItems(this.NumberOfItems + this.ItemsPerRequest + 1);
                        }

                        this.PerformDataBinding(data);
                        return;
                    }
                }
            }

            // Views that can count and can filter, and non-callback binds, keep the base
            // behaviour.
            base.OnDataSourceViewSelectCallback(data);
        }

        private void SetShowMoreResultsMessageWithoutTotalRowCount()
        {
            // Used when the view cannot count rows, so no total is shown.
            this.ShowMoreResultsMessage = Localization.MoreItemsWithoutTotalRowCount;
        }

        private void SetShowNoMoreResultsMessageWithoutTotalRowCount()
        {
            this.ShowMoreResultsMessage = Localization.NoMoreItemsWithoutTotalRowCount;
        }

        /// <summary>
        /// Clears the current selection and selects the item with the given value, if there is one.
        /// </summary>
        /// <param name="value">The value of the item to select.</param>
        /// <returns>True when an item with the value was found and selected.</returns>
        public bool TrySetSelectedValue(string value)
        {
            // Clearing first means a value that is not found leaves nothing selected. A missing
            // value returns false.
            if (this.SelectedIndex != -1)
                this.SelectedIndex = -1;

            RadComboBoxItem itemFound = this.Items.FindItemByValue(value);
            if (itemFound != null)
            {
                itemFound.Selected = true;
                return true;
            }

            return false;
        }
    }
}
