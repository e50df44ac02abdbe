/*
 * Supplies the design-time behaviour for a RadProgressArea: the designer keeps a typed reference
 * to the control, and its smart-tag panel edits two of the control's properties. Initialize must
 * run before the action list is used, because the action list reads the control through
 * RadProgressAreaComponent, which is null until then. Property writes go through the component's
 * property descriptors rather than direct assignment, so the design host sees them as component
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;

using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    #region Designer Class

    public class RadProgressAreaDesigner : ControlDesigner
    {
        /// <summary>
        /// Set once in Initialize and null before that.
        /// </summary>
        private RadProgressArea _radProgressArea = null;

        protected internal RadProgressArea RadProgressAreaComponent
        {
            get
            {
                return this._radProgressArea;
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actions = new DesignerActionListCollection();
                actions.AddRange(base.ActionLists);

                // Appended after the inherited lists rather than replacing them.
                actions.Add(new RadProgressAreaDesignerActionList(this, this.Component));

                return actions;
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            // The cast throws InvalidCastException if this designer is attached to anything other
            // than a RadProgressArea.
            this._radProgressArea = (RadProgressArea)component;
        }
    }
    #endregion

    #region Action List

    internal class RadProgressAreaDesignerActionList : RadWebControlDesignerActionList
    {
        private RadProgressAreaDesigner _designer = null;

        public RadProgressArea ProgressArea
        {
            get
            {
                return this._designer.RadProgressAreaComponent;
            }
        }

        public RadProgressAreaDesignerActionList(RadProgressAreaDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "ProgressArea";
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            items.Add(new DesignerActionPropertyItem("HeaderText", "Header Text"));
            items.Add(new DesignerActionPropertyItem("DisplayCancelButton", "Display Cancel Button"));

            // The two property items come first, and the base list's items are copied after them.
            base.CopyActionItemsTo(base.GetSortedActionItems(), items);
            return items;
        }

        public string HeaderText
        {
            get
            {
                return this.ProgressArea.HeaderText;
            }
            set
            {
                // The property is looked up by name, so if HeaderText is renamed on the control,
                // the indexer returns null and this line throws.
                System.ComponentModel.TypeDescriptor.GetProperties(this.ProgressArea)["HeaderText"].SetValue(this.ProgressArea, value);
            }
        }

        public bool DisplayCancelButton
        {
            get
            {
                return this.ProgressArea.DisplayCancelButton;
            }
            set
            {
                System.ComponentModel.TypeDescriptor.GetProperties(this.ProgressArea)["DisplayCancelButton"].SetValue(this.ProgressArea, value);
            }
        }
    }
    #endregion
}
