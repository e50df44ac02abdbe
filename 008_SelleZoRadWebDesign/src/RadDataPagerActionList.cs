/*
 * Builds the smart-tag panel for the data pager at design time. The panel has the paged control,
 * the pager mode, the pager-field editor, SEO paging and, when SEO paging is on, the SEO query
 * key. Setters route each edit through ControlDesigner.InvokeTransactedChange, which makes it one
 * undoable designer transaction. A matching callback then applies the value to the pager
 * component. Field editing is handed to RadDataPagerDesigner, which opens the collection editor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;

using System.Windows.Forms;
using System.Windows.Forms.Design;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadDataPagerActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Kept so EditPagerFieldsCallback can ask the owning designer to open the fields editor.
        /// </summary>
        private readonly RadDataPagerDesigner _designer;

        public RadDataPagerActionList(RadDataPagerDesigner designer)
            : base(designer, designer.Component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "DataPager";
            }
        }

        /// <summary>
        /// The order here is the order shown in the panel, and the base class items are appended
        /// after these pager items.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection elements = new DesignerActionItemCollection();
            elements.Add(new DesignerActionPropertyItem("PagedControlID", "PagedControlID"));
            elements.Add(new DesignerActionPropertyItem("PagerMode", "Choose Pager Mode"));
            elements.Add(new DesignerActionMethodItem(this, "EditPagerFields", "Edit Pager Fields"));
            elements.Add(new DesignerActionPropertyItem("AllowSEOPaging", "Allow SEO Paging"));
            // The key item is listed only while AllowSEOPaging is true, so turning SEO paging on
            // or off changes which items appear when the list is next built.
            if (((RadDataPager)Component).AllowSEOPaging)
            {
                elements.Add(new DesignerActionPropertyItem("SEOPagingQueryPageKey", "SEO Paging Query Page Key"));
            }
            this.CopyActionItemsTo(base.GetSortedActionItems(), elements);
            return elements;
        }

        /// <summary>
        /// The property has no setter; a new ID is chosen through the editor named in the
        /// attribute.
        /// </summary>
        [Editor(typeof(RadDataPagerPagedControlEditor), typeof(UITypeEditor))]
        public string PagedControlID
        {
            get
            {
                return ((RadDataPager)Component).PagedControlID;
            }
        }

        /// <summary>
        /// The getter does not read a stored field; it works out the mode from the pager's current
        /// state each time it is read.
        /// </summary>
        [TypeConverter(typeof(RadDataPagerModesTypeConverter))]
        public RadDataPagerModes PagerMode
        {
            get
            {
                return RadDataPagerModes.DeterminePagerMode((RadDataPager)this.Component);
            }
            set
            {
                // A null selection is ignored, and no transaction is started.
                if (value != null)
                {
                    // The previous cursor is restored in the finally block, so an exception during
                    // the change still clears the wait cursor.
                    Cursor cursor = Cursor.Current;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(SetDataPagerModeCallback), value, String.Empty);
                    }
                    finally
                    {
                        Cursor.Current = cursor;
                    }
                }
            }
        }

        /// <summary>
        /// Returning false tells InvokeTransactedChange that nothing was applied; this happens when
        /// the context is not a RadDataPagerModes.
        /// </summary>
        protected bool SetDataPagerModeCallback(object context)
        {
            RadDataPagerModes mode = context as RadDataPagerModes;
            if (mode == null)
                return false;
            mode.SetUpPagerFields((RadDataPager)this.Component);
            return true;
        }

        /// <summary>
        /// Runs the whole collection edit inside one designer transaction named "EditPagerFields",
        /// so the edit can be undone as one step.
        /// </summary>
        protected void EditPagerFields()
        {
            System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(EditPagerFieldsCallback),
                null, "EditPagerFields");
        }

        private bool EditPagerFieldsCallback(object context)
        {
            _designer.ShowRadDataPagerFieldsCollectionEditor();
            return true;
        }


        public bool AllowSEOPaging
        {
            get
            {
                return ((RadDataPager)Component).AllowSEOPaging;
            }
            set
            {
                Cursor cursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(AllowSEOPagingCallback), value, String.Empty);
                }
                finally
                {
                    Cursor.Current = cursor;
                }
            }
        }

        /// <summary>
        /// The value arrives boxed as a bool, so the cast to bool? succeeds; if it is null, the
        /// pager's current value is written back instead.
        /// </summary>
        protected bool AllowSEOPagingCallback(object context)
        {
            bool? value = context as bool?;
            if (value == null)
            {
                value = ((RadDataPager)Component).AllowSEOPaging;
            }
            // Writes through the property descriptor rather than the property itself, so the
            // designer's change service sees the edit.
            TypeDescriptor.GetProperties(typeof(RadDataPager))["AllowSEOPaging"].SetValue(this.Component, value.Value);
            return true;
        }

        public string SEOPagingQueryPageKey
        {
            get
            {
                return ((RadDataPager)Component).SEOPagingQueryPageKey;
            }
            set
            {
                Cursor cursor = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    System.Web.UI.Design.ControlDesigner.InvokeTransactedChange(this.Component, new TransactedChangeCallback(SEOPagingQueryPageKeyCallback), value, String.Empty);
                }
                finally
                {
                    Cursor.Current = cursor;
                }
            }
        }

        /// <summary>
        /// A null or empty key is replaced by the current key, so the key cannot be cleared from
        /// this panel.
        /// </summary>
        protected bool SEOPagingQueryPageKeyCallback(object context)
        {
            string value = context as string;
            if (String.IsNullOrEmpty(value))
            {
                value = ((RadDataPager)Component).SEOPagingQueryPageKey;
            }
            TypeDescriptor.GetProperties(typeof(RadDataPager))["SEOPagingQueryPageKey"].SetValue(this.Component, value);
            return true;
        }
    }
}
