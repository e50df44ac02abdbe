/*
 * Smart-tag action list for RadOrgChart. GetSortedActionItems rebuilds the item list on every
 * call: data-field items appear only when the chart is bound through DataSourceID or
 * ODataDataSourceID, followed by five feature toggles and then the base items. Data-field
 * properties read their values from the RadOrgChartDesigner and write by property name through
 * SetPropertyValue. The toggles read the chart directly and write through TypeDescriptor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadOrgChartActionList : RadWebControlDesignerActionList
    {
        private readonly RadOrgChartDesigner _designer;

        public RadOrgChartActionList(RadOrgChartDesigner designer, IComponent component)
            : base(designer, component)
        {
            _designer = designer;
        }
        protected bool IsDataBound
        {
            get
            {
                // True when either DataSourceID on the designer or ODataDataSourceID on the
                // control is non-empty. For example, an empty DataSourceID with ODataDataSourceID
                // set still counts as bound.
                return !String.IsNullOrEmpty(_designer.DataSourceID) || IsBoundToODataSource;
            }
        }

        public virtual bool IsBoundToODataSource
        {
            get { return !String.IsNullOrEmpty(DataBoundControl.ODataDataSourceID); }
        }

        public RadDataBoundControl DataBoundControl
        {
            // The as-cast yields null for a component that is not a RadDataBoundControl.
            get { return Component as RadDataBoundControl; }
        }

        /// <summary>
        /// DataFieldEditor supplies the field picker, and the same attribute is repeated on each
        /// data-field property below.
        /// </summary>
        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataFieldID
        {
            // Reads come from the designer's pass-through property, which returns the chart's own
            // value.
            get { return _designer.DataFieldID; }
            set { SetPropertyValue("DataFieldID", value); }
        }

        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataFieldParentID
        {
            get { return _designer.DataFieldParentID; }
            set { SetPropertyValue("DataFieldParentID", value); }
        }

        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataTextField
        {
            get { return _designer.DataTextField; }
            set { SetPropertyValue("DataTextField", value); }
        }

        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataImageUrlField
        {
            get { return _designer.DataImageUrlField; }
            set { SetPropertyValue("DataImageUrlField", value); }
        }

        [Editor(typeof(DataFieldEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DataCollapsedField
        {
            get { return _designer.DataCollapsedField; }
            set { SetPropertyValue("DataCollapsedField", value); }
        }

        /// <summary>
        /// Returns ActionItems, which is built fresh on each call, so changes in binding state show
        /// up the next time the list is requested.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            return ActionItems;
        }

        protected DesignerActionItemCollection ActionItems
        {
            get
            {
                var actionItems = new DesignerActionItemCollection();

                // The item order here is the order shown: binding fields first, then the toggles,
                // then the base items.
                if (IsDataBound) CopyActionItemsTo(DataBindingActionItems, actionItems);
                actionItems.Add(new DesignerActionPropertyItem("LoadOnDemand", "LoadOnDemand"));
                actionItems.Add(new DesignerActionPropertyItem("EnableDrillDown", "EnableDrillDown"));
                actionItems.Add(new DesignerActionPropertyItem("EnableCollapsing", "EnableCollapsing"));
                actionItems.Add(new DesignerActionPropertyItem("EnableGroupCollapsing", "EnableGroupCollapsing"));
                actionItems.Add(new DesignerActionPropertyItem("EnableDragAndDrop", "EnableDragAndDrop"));

                CopyActionItemsTo(base.GetSortedActionItems(), actionItems);

                return actionItems;
            }
        }

        protected DesignerActionItemCollection DataBindingActionItems
        {
            get
            {
                var actionItems = new DesignerActionItemCollection();

                // DataModelID is offered only for an OData-bound chart, and it comes ahead of the
                // five field items.
                if (IsBoundToODataSource)
                    actionItems.Add(new DesignerActionPropertyItem("DataModelID", "DataModelID"));

                actionItems.Add(new DesignerActionPropertyItem("DataFieldID", "DataFieldID"));
                actionItems.Add(new DesignerActionPropertyItem("DataFieldParentID", "DataFieldParentID"));
                actionItems.Add(new DesignerActionPropertyItem("DataTextField", "DataTextField"));
                actionItems.Add(new DesignerActionPropertyItem("DataImageUrlField", "DataImageUrlField"));
                actionItems.Add(new DesignerActionPropertyItem("DataCollapsedField", "DataCollapsedField"));

                return actionItems;
            }
        }

        public OrgChartLoadOnDemand LoadOnDemand
        {
            get { return OrgChart.LoadOnDemand; }
            set
            {
                // Setting the value through the property descriptor, rather than assigning the
                // chart property, lets the designer host see it as a component change for undo and
                // serialization. The same pattern is used for each toggle below.
                TypeDescriptor.GetProperties(OrgChart)["LoadOnDemand"].SetValue(OrgChart, value);
            }
        }

        public bool EnableDrillDown
        {
            get { return OrgChart.EnableDrillDown; }
            set
            {
                TypeDescriptor.GetProperties(OrgChart)["EnableDrillDown"].SetValue(OrgChart, value);
            }
        }

        public bool EnableCollapsing
        {
            get { return OrgChart.EnableCollapsing; }
            set
            {
                TypeDescriptor.GetProperties(OrgChart)["EnableCollapsing"].SetValue(OrgChart, value);
            }
        }

        public bool EnableGroupCollapsing
        {
            get { return OrgChart.EnableGroupCollapsing; }
            set
            {
                TypeDescriptor.GetProperties(OrgChart)["EnableGroupCollapsing"].SetValue(OrgChart, value);
            }
        }

        public bool EnableDragAndDrop
        {
            get { return OrgChart.EnableDragAndDrop; }
            set
            {
                TypeDescriptor.GetProperties(OrgChart)["EnableDragAndDrop"].SetValue(OrgChart, value);
            }
        }

        protected override string ProductName
        {
            get
            {
                return "OrgChart";
            }
        }

        public RadOrgChart OrgChart
        {
            // This is a direct cast, so a component of another type throws InvalidCastException
            // here.
            get { return (RadOrgChart)Component; }
        }
    }
}
