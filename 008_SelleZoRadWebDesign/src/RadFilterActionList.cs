/*
 * Builds the smart-tag panel for a RadFilter in the web form designer. GetSortedActionItems lists
 * the editable properties and one "Edit Data Fields" command, then hands the base items to
 * CopyActionItemsTo with that list. Each settable property shows a wait cursor and routes the new
 * value through ControlDesigner.InvokeTransactedChange to a matching callback. The callback writes
 * the value with a PropertyDescriptor, so the designer sees an undoable, persisted change instead
 * of a silent field write. Properties without a setter get their UI from a type editor that sets
 * the RadFilter property itself.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class RadFilterActionList : RadWebControlDesignerActionList
    {
        /// <summary>
        /// Kept so the "Edit Data Fields" callback can ask the designer to open the field
        /// collection editor.
        /// </summary>
        private readonly RadFilterDesigner _designer;

        public RadFilterActionList(RadFilterDesigner designer)
            : base(designer, designer.Component)
        {
            _designer = designer;
        }

        /// <summary>
        /// The product name supplied to the shared base action list.
        /// </summary>
        protected override string ProductName
        {
            get { return "Filter"; }
        }

        #region "Action Lists"

        /// <summary>
        /// Each property item's first argument must match a public property name on this class. The
        /// designer finds the property by that name, so renaming either one breaks the entry. The
        /// method item names EditDataFields the same way.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {

            var itemCollection = new DesignerActionItemCollection
                                     {
                                         new DesignerActionPropertyItem("FilterContainerID", "FilterContainerID"),
                                         new DesignerActionPropertyItem("DataSourceControlID", "DataSourceControlID"),
                                         new DesignerActionPropertyItem("OperationMode", "OperationMode"),
                                         new DesignerActionPropertyItem("ShowAddGroupExpressionButton", "Show AddGroupExpressionButton"),
                                         new DesignerActionPropertyItem("AllowFilterOnBlur", "AllowFilterOnBlur"),
                                         new DesignerActionPropertyItem("DefaultFieldEditorFieldName", "DefaultFieldEditorFieldName"),
                                         new DesignerActionPropertyItem("DefaultGroupOperation", "DefaultGroupOperation"),
                                         new DesignerActionPropertyItem("SharedCalendarMinDate", "SharedCalendarMinDate"),
                                         new DesignerActionPropertyItem("SharedCalendarMaxDate", "SharedCalendarMaxDate"),
                                         new DesignerActionPropertyItem("ApplyButtonText", "ApplyButton Text"),
                                         new DesignerActionPropertyItem("BetweenDelimeterText", "BetweenDelimeter Text"),
                                         new DesignerActionPropertyItem("AddExpressionToolTip", "AddExpression ToolTip"),
                                         new DesignerActionPropertyItem("AddGroupToolTip", "AddGroup ToolTip"),
                                         new DesignerActionPropertyItem("RemoveToolTip", "Remove ToolTip"),
                                         new DesignerActionMethodItem(this, "EditDataFields", "Edit Data Fields")
                                     };

            // The base class's sorted items go to CopyActionItemsTo together with this collection,
            // which is then returned.
            CopyActionItemsTo(base.GetSortedActionItems(), itemCollection);

            return itemCollection;
        }

        /// <summary>
        /// Read-only here. The drop-down editor sets RadFilter.FilterContainerID on the component
        /// through TypeDescriptor when an entry is picked.
        /// </summary>
        [Editor(typeof(RadFilterFilterableControlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string FilterContainerID
        {
            get { return ((RadFilter) Component).FilterContainerID; }
        }

        /// <summary>
        /// Also has no setter. Any change must come from the attached editor.
        /// </summary>
        [Editor(typeof(RadFilterDataSourceControlIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataSourceControlID
        {
            get { return ((RadFilter)Component).DataSourceControlID; }
        }

        /// <summary>
        /// Returns the live value from the RadFilter, so the panel always shows the component's
        /// current state.
        /// </summary>
        public RadFilterOperationMode OperationMode
        {
            get { return ((RadFilter) Component).OperationMode; }
            set
            {
                // The previous cursor is saved so the finally block can restore it even if the
                // transacted change throws.
                Cursor current = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // The value travels as the callback's context object. The empty string is
                    // passed as the transaction description.
                    ControlDesigner.InvokeTransactedChange(Component, RadFilterOperationModeCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        /// <summary>
        /// A null context falls back to the enum's default (zero) value. Any other value is cast
        /// directly and would throw if it were not a RadFilterOperationMode.
        /// </summary>
        protected bool RadFilterOperationModeCallback(object context)
        {
            RadFilterOperationMode value = default(RadFilterOperationMode); //Default value
            if (context != null)
            {
                value = (RadFilterOperationMode) context;
            }

            // Setting through the property descriptor, not the CLR property, lets the designer's
            // change services record the change for undo and serialization.
            TypeDescriptor.GetProperties(typeof(RadFilter))["OperationMode"].SetValue(Component, value);

            return true;
        }

        public bool ShowAddGroupExpressionButton
        {
            get { return ((RadFilter) Component).ShowAddGroupExpressionButton ; }
            set
            {
                Cursor current = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, ShowAddGroupExpressionButtonCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        /// <summary>
        /// The as-cast to bool? yields null for a null or non-bool context. The current value is
        /// then written back, leaving the property as it was.
        /// </summary>
        protected bool ShowAddGroupExpressionButtonCallback(object context)
        {
            var value = context as bool?;
            if (!value.HasValue)
            {
                value = ((RadFilter) Component).ShowAddGroupExpressionButton ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["ShowAddGroupExpressionButton"].SetValue(Component, value.Value);

            return true;
        }
        
        /// <summary>
        /// Same transacted-setter pattern as ShowAddGroupExpressionButton, using
        /// AllowFilterOnBlurCallback.
        /// </summary>
        public bool AllowFilterOnBlur
        {
            get { return ((RadFilter) Component).AllowFilterOnBlur ; }
            set
            {
                Cursor current = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, AllowFilterOnBlurCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool AllowFilterOnBlurCallback(object context)
        {
            var value = context as bool?;
            if (!value.HasValue)
            {
                value = ((RadFilter) Component).AllowFilterOnBlur ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["AllowFilterOnBlur"].SetValue(Component, value.Value);

            return true;
        }

        /// <summary>
        /// Has no setter. A value is chosen through RadFilterFieldNamesEditor.
        /// </summary>
        [Editor(typeof(RadFilterFieldNamesEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DefaultFieldEditorFieldName
        {
            get { return ((RadFilter) Component).DefaultFieldEditorFieldName ; }
        }

        /// <summary>
        /// Uses the enum fallback of OperationMode. A null context resets the property to the
        /// default RadFilterGroupOperation instead of keeping the current one.
        /// </summary>
        public RadFilterGroupOperation DefaultGroupOperation
        {
            get { return ((RadFilter)Component).DefaultGroupOperation; }
            set
            {
                Cursor current = Cursor.Current;
                
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, DefaultGroupOperationCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        /// <summary>
        /// Unlike the bool and date callbacks, a null context does not keep the current value. It
        /// writes default(RadFilterGroupOperation).
        /// </summary>
        protected bool DefaultGroupOperationCallback(object context)
        {
            RadFilterGroupOperation value = default(RadFilterGroupOperation); //Default behavior
            if (context != null)
            {
                value = (RadFilterGroupOperation) context;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["DefaultGroupOperation"].SetValue(Component, value);

            return true;
        }

        /// <summary>
        /// Date settings follow the nullable-cast pattern, so a missing value keeps the current
        /// date.
        /// </summary>
        public DateTime SharedCalendarMinDate
        {
            get { return ((RadFilter)Component).SharedCalendarMinDate ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, SharedCalendarMinDateCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool SharedCalendarMinDateCallback(object context)
        {
            // For example, a null context makes value null, so the existing SharedCalendarMinDate
            // is read and written back unchanged.
            var value = context as DateTime?;
            if (!value.HasValue)
            {
                value = ((RadFilter) Component).SharedCalendarMinDate ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["SharedCalendarMinDate"].SetValue(Component, value.Value);

            return true;
        }


        /// <summary>
        /// Same as SharedCalendarMinDate. No check keeps the maximum date after the minimum.
        /// </summary>
        public DateTime SharedCalendarMaxDate
        {
            get { return ((RadFilter)Component).SharedCalendarMaxDate ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, SharedCalendarMaxDateCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool SharedCalendarMaxDateCallback(object context)
        {
            var value = context as DateTime?;
            if (!value.HasValue)
            {
                value = ((RadFilter) Component).SharedCalendarMaxDate ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["SharedCalendarMaxDate"].SetValue(Component, value.Value);

            return true;
        }

        /// <summary>
        /// The text properties below share one rule in their callbacks: a null or empty entry keeps
        /// the current text.
        /// </summary>
        public string ApplyButtonText
        {
            get { return ((RadFilter) Component).ApplyButtonText ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, ApplyButtonTextCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool ApplyButtonTextCallback(object context)
        {
            // An empty string counts the same as null here. An ApplyButtonText of "" therefore
            // writes the existing text back, and the property cannot be cleared from the panel.
            var value = context as string;
            if (String.IsNullOrEmpty(value))
            {
                value = ((RadFilter) Component).ApplyButtonText ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["ApplyButtonText"].SetValue(Component, value);

            return true;
        }

        public string BetweenDelimeterText
        {
            get { return ((RadFilter) Component).BetweenDelimeterText ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, BetweenDelimeterTextCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool BetweenDelimeterTextCallback(object context)
        {
            // Same null-or-empty fallback as ApplyButtonTextCallback, applied to
            // BetweenDelimeterText.
            var value = context as string;
            if (String.IsNullOrEmpty(value))
            {
                value = ((RadFilter) Component).BetweenDelimeterText;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["BetweenDelimeterText"].SetValue(Component, value);

            return true;
        }

        public string AddExpressionToolTip
        {
            get { return ((RadFilter) Component).AddExpressionToolTip ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, AddExpressionToolTipCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool AddExpressionToolTipCallback(object context)
        {
            // Same null-or-empty fallback, applied to AddExpressionToolTip.
            var value = context as string;
            if (String.IsNullOrEmpty(value))
            {
                value = ((RadFilter) Component).AddExpressionToolTip ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["AddExpressionToolTip"].SetValue(Component, value);

            return true;
        }

        public string AddGroupToolTip
        {
            get { return ((RadFilter)Component).AddGroupToolTip ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, AddGroupToolTipCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool AddGroupToolTipCallback(object context)
        {
            // Same null-or-empty fallback, applied to AddGroupToolTip.
            var value = context as string;
            if (String.IsNullOrEmpty(value))
            {
                value = ((RadFilter) Component).AddGroupToolTip ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["AddGroupToolTip"].SetValue(Component, value);

            return true;
        }

        public string RemoveToolTip
        {
            get { return ((RadFilter) Component).RemoveToolTip ; }
            set
            {
                Cursor current = Cursor.Current;

                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, RemoveToolTipCallback, value, "");
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        protected bool RemoveToolTipCallback(object context)
        {
            // Same null-or-empty fallback, applied to RemoveToolTip.
            var value = context as string;
            if (String.IsNullOrEmpty(value))
            {
                value = ((RadFilter) Component).RemoveToolTip ;
            }

            TypeDescriptor.GetProperties(typeof(RadFilter))["RemoveToolTip"].SetValue(Component, value);

            return true;
        }

        /// <summary>
        /// Called by name from the DesignerActionMethodItem. It passes no context and labels the
        /// transaction "EditDataFields".
        /// </summary>
        protected void EditDataFields()
        {
            ControlDesigner.InvokeTransactedChange(Component, EditDataFieldsCallback, null, "EditDataFields");
        }
        /// <summary>
        /// Opens the designer's modal field collection editor inside the transaction and always
        /// reports success.
        /// </summary>
        private bool EditDataFieldsCallback(object context)
        {
            _designer.ShowRadFilterFieldsCollectionEditor();
            return true;
        }

        #endregion
    }
}
