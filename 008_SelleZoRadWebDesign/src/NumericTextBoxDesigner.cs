/*
 * Smart tag support for the numeric text box control. The control designer adds an action list
 * exposing NumericType, Value, MinValue and MaxValue after the inherited lists. Each setter shows
 * a wait cursor, passes the new value through ControlDesigner.InvokeTransactedChange to a
 * callback, and restores the cursor in finally. Callbacks write through the control's property
 * descriptors, and setting Value first widens MinValue or MaxValue when the new value falls
 * outside the range.
 */
namespace SelleZo.Rad.Web.Design
{
    using System;
    using System.Web.UI.Design;
    using System.ComponentModel.Design;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class NumericTextBoxActionList : InputActionList
    {
        private NumericTextBoxControlDesigner _designer;

        public NumericTextBoxActionList(NumericTextBoxControlDesigner designer) : base(designer, designer.Component)
        {
            _designer = designer;
        }

        /// <summary>
        /// The four General items are added first; the base list's items are then passed to
        /// CopyActionItemsTo with this collection as the target.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();

            // NumericType names a property of this action list, which maps onto the control's Type
            // property.
            actionItems.Add(new DesignerActionPropertyItem("NumericType", "Numeric Type:", "General", ""));
            actionItems.Add(new DesignerActionPropertyItem("Value", "Value:", "General", "Sets the value."));
            actionItems.Add(new DesignerActionPropertyItem("MinValue", "Minimum Value:", "General", "Sets the Minimum value."));
            actionItems.Add(new DesignerActionPropertyItem("MaxValue", "Maximum Value:", "General", "Sets the Maximum value."));

            CopyActionItemsTo(base.GetSortedActionItems(), actionItems);

            return actionItems;
        }

        public SelleZo.Rad.Web.UI.NumericType NumericType
        {
            get
            {
                return ((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).Type;
            }
            set
            {
                Cursor cur = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // InvokeTransactedChange runs NumericTypeCallback inside a designer
                    // transaction with the new value as its context; the finally block restores
                    // the cursor even if the change throws.
                    ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(this.NumericTypeCallback), value, "");
                }
                finally
                {
                    Cursor.Current = cur;
                }
            }
        }

        public double? Value
        {
            get
            {
                return ((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).Value;
            }
            set
            {
                Cursor cur = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(this.ValueCallback), value, "");
                }
                finally
                {
                    Cursor.Current = cur;
                }
            }
        }

        /// <summary>
        /// Falls back to the control's current Type when the context is not a NumericType, so the
        /// write still happens with an unchanged value.
        /// </summary>
        protected bool NumericTypeCallback(object context)
        {
            SelleZo.Rad.Web.UI.NumericType numericType = ((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).Type;
            if ((context is SelleZo.Rad.Web.UI.NumericType))
	        {
                numericType = (SelleZo.Rad.Web.UI.NumericType)context;
	        }
            // Writing through the property descriptor rather than the property itself lets the
            // designer see and persist the change.
            TypeDescriptor.GetProperties(typeof(SelleZo.Rad.Web.UI.RadNumericTextBox))["Type"].SetValue(Component, numericType);
            return true;
        }

        /// <summary>
        /// Keeps the range around the value: with MinValue 0 and MaxValue 100, a Value of 150 first
        /// raises MaxValue to 150 and then stores 150. A null context fails the type test, so the
        /// current Value is kept, and comparisons with a null value are false, so the range is then
        /// left alone.
        /// </summary>
        protected bool ValueCallback(object context)
        {
            double? val = ((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).Value;
            if ((context is double?))
	        {
                val = (double?)context;
	        }
            if (val < MinValue)
            {
                // Goes through the MinValue setter, so the bound change runs its own transacted
                // change inside this one.
                MinValue = val;
            }
            if (val > MaxValue)
            {
                MaxValue = val;
            }
            TypeDescriptor.GetProperties(typeof(SelleZo.Rad.Web.UI.RadNumericTextBox))["Value"].SetValue(Component, val);
            return true;
        }

        #region MaxValue

        /// <summary>
        /// The getter casts the control's MaxValue to double, so it never returns null.
        /// </summary>
        public double? MaxValue
        {
            get
            {
                return (double)((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).MaxValue;
            }
            set
            {
                Cursor cur = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(this.MaxValueCallback), value, "");
                }
                finally
                {
                    Cursor.Current = cur;
                }
            }
        }

        /// <summary>
        /// Stores the new bound without comparing it to Value or MinValue.
        /// </summary>
        protected bool MaxValueCallback(object context)
        {
            double? val = (double)((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).MaxValue;
            if ((context is double?))
	        {
                val = (double?)context;
	        }
            TypeDescriptor.GetProperties(typeof(SelleZo.Rad.Web.UI.RadNumericTextBox))["MaxValue"].SetValue(Component, val);
            return true;
        }

        #endregion

        #region MinValue

        public double? MinValue
        {
            get
            {
                return (double)((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).MinValue;
            }
            set
            {
                Cursor cur = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    ControlDesigner.InvokeTransactedChange(Component, new TransactedChangeCallback(this.MinValueCallback), value, "");
                }
                finally
                {
                    Cursor.Current = cur;
                }
            }
        }

        /// <summary>
        /// Stores the new bound without comparing it to Value or MaxValue.
        /// </summary>
        protected bool MinValueCallback(object context)
        {
            double? val = (double)((SelleZo.Rad.Web.UI.RadNumericTextBox)Component).MinValue;
            if ((context is double?))
	        {
		         val = (double?)context;
	        }
            TypeDescriptor.GetProperties(typeof(SelleZo.Rad.Web.UI.RadNumericTextBox))["MinValue"].SetValue(Component, val);
            return true;
        }

        #endregion
    }

    internal class NumericTextBoxControlDesigner : InputDesigner
    {
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection ret = new DesignerActionListCollection();

                ret.AddRange(base.ActionLists);

                // The numeric list is added after the inherited lists, so its items follow them in
                // the smart tag panel.
                ret.Add(new NumericTextBoxActionList(this));

                return ret;
            }
        }
    }
}
