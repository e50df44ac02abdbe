/*
 * Adds four RadDropDownList properties to the smart tag panel supplied by the base action list.
 * Each property reads directly from the designer's drop-down list and writes through
 * TypeDescriptor, so values set here go through the control's property descriptors, as they would
 * in the property grid.
 */
using System.ComponentModel.Design;

using SelleZo.Rad.Web.UI;
using System.ComponentModel;

namespace SelleZo.Rad.Web.Design
{
    public class RadDropDownListDesignerActionList : ControlItemContainerActionList
    {

        private RadDropDownListDesigner _designer;

        private DesignerActionItemCollection _actionItems;

        public RadDropDownListDesignerActionList(RadDropDownListDesigner designer, RadDropDownList component) : base(designer, component)
        {
            this._designer = designer;
        }

        protected override DesignerActionItemCollection ActionItems
        {
            get
            {
                // Built once and cached, with the base items first and the four added entries
                // after them; each name must match a public property of this class, because
                // DesignerActionPropertyItem binds by member name.
                if (this._actionItems == null)
                {
                    this._actionItems = base.ActionItems;
                    this._actionItems.Add(new DesignerActionPropertyItem("EnableVirtualScrolling", "EnableVirtualScrolling"));
                    this._actionItems.Add(new DesignerActionPropertyItem("ExpandDirection", "ExpandDirection"));
                    this._actionItems.Add(new DesignerActionPropertyItem("DropDownHeight", "DropDownHeight"));
                    this._actionItems.Add(new DesignerActionPropertyItem("DropDownWidth", "DropDownWidth"));
                }

                return this._actionItems;
            }
        }

        /// <summary>
        /// Taken from the designer on each access, not from the component passed to the
        /// constructor.
        /// </summary>
        public RadDropDownList DropDownList
        {
            get
            {
                return this._designer.DropDownList;
            }
        }

        public DropDownListExpandDirection ExpandDirection
        {
            get
            {
                return this.DropDownList.ExpandDirection;
            }
            set
            {
                // The string indexer returns null for an unknown name, so a misspelled property
                // name would throw NullReferenceException here; the setters below follow the same
                // pattern.
                TypeDescriptor.GetProperties(this.DropDownList)["ExpandDirection"].SetValue(this.DropDownList, value);
            }
        }
        public bool EnableVirtualScrolling
        {
            get
            {
                return this.DropDownList.EnableVirtualScrolling;
            }
            set
            {
                TypeDescriptor.GetProperties(this.DropDownList)["EnableVirtualScrolling"].SetValue(this.DropDownList, value);
            }
        }
        /// <summary>
        /// Height and width are web Unit values, which carry their own unit type, such as pixels or
        /// percent, into the descriptor.
        /// </summary>
        public System.Web.UI.WebControls.Unit DropDownHeight
        {
            get
            {
                return this.DropDownList.DropDownHeight;
            }
            set
            {
                TypeDescriptor.GetProperties(this.DropDownList)["DropDownHeight"].SetValue(this.DropDownList, value);
            }
        }
        public System.Web.UI.WebControls.Unit DropDownWidth
        {
            get
            {
                return this.DropDownList.DropDownWidth;
            }
            set
            {
                TypeDescriptor.GetProperties(this.DropDownList)["DropDownWidth"].SetValue(this.DropDownList, value);
            }
        }
    }
}
