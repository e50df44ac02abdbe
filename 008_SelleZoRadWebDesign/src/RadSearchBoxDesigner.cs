/*
 * Provides design-time support for the RadSearchBox web control through a control designer and a
 * smart-tag action list. The designer hooks the control into data-source binding, and the action
 * list exposes the control's common properties. The designer caches the control in Initialize. Its
 * PreFilterProperties shadows DataTextField, DataValueField and DataModelID so the property grid
 * goes through the designer's own forwarding properties. A fresh action list is built each time
 * ActionLists is read. The action list reads values through the designer or the control, and
 * writes them back through property descriptors or SetPropertyValue. Which data-binding items
 * appear depends on whether a DataSourceID or an OData data source ID is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// Smart-tag panel for a RadSearchBox; each item it adds names one of its own public
    /// properties, which the designer action service reads and writes by that name.
    /// </summary>
    public class RadSearchBoxActionList : RadWebControlDesignerActionList, IODataActionList
    {
        #region Fields

        /// <summary>
        /// Owning designer; the source of the cached control and of the shadowed data-binding
        /// properties.
        /// </summary>
        private RadSearchBoxDesigner _designer;

        #endregion Fields

        #region Ctor

        public RadSearchBoxActionList(RadSearchBoxDesigner designer)
            : base(designer, designer.RadSearchBoxComponent)
        {
            _designer = designer;
        }

        #endregion Ctor

        #region Methods

        /// <summary>
        /// Returns the items in the order they were added rather than sorting them. The panel
        /// therefore shows the OData source first, then any binding fields, then the behavior
        /// properties, then the base list's items.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            return ActionItems;
        }

        #endregion Methods

        #region Properties

        protected RadSearchBox RadSearchBoxComponent
        {
            get
            {
                return _designer.RadSearchBoxComponent;
            }
        }

        /// <summary>
        /// True when either a classic DataSourceID or an OData data source ID is non-empty; e.g.
        /// DataSourceID "" with ODataDataSourceID "ds1" still counts as bound.
        /// </summary>
        protected bool IsDataBound
        {
            get
            {
                return !String.IsNullOrEmpty(_designer.DataSourceID) || IsBoundToODataSource;
            }
        }

        public virtual bool IsBoundToODataSource
        {
            get
            {
                return !String.IsNullOrEmpty(DataBoundControl.ODataDataSourceID);
            }
        }

        /// <summary>
        /// Uses an as-cast, so this is null when the component is not a RadDataBoundControl.
        /// </summary>
        public RadDataBoundControl DataBoundControl
        {
            get
            {
                return Component as RadDataBoundControl;
            }
        }
        /// <summary>
        /// Built anew on every read, so the panel reflects the current binding state. The binding
        /// fields are included only while IsDataBound holds, and the base action list's items are
        /// appended last.
        /// </summary>
        protected DesignerActionItemCollection ActionItems
        {
            get
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();

                items.Add(new DesignerActionPropertyItem("ODataSourceID", "Choose OData Source", "Data Binding", "Connects to existing data source."));

                if (IsDataBound)
                {
                    CopyActionItemsTo(DataBindingActionItems, items);
                }

                items.Add(new DesignerActionPropertyItem("Filter", "Filter"));
                items.Add(new DesignerActionPropertyItem("MinFilterLength", "MinFilterLength"));
                items.Add(new DesignerActionPropertyItem("MaxResultCount", "MaxResultCount"));
                items.Add(new DesignerActionPropertyItem("EmptyMessage", "EmptyMessage"));

                items.Add(new DesignerActionPropertyItem("LabelWidth", "LabelWidth"));
                items.Add(new DesignerActionPropertyItem("EnableAutoComplete", "EnableAutoComplete"));
                items.Add(new DesignerActionPropertyItem("HighlightFirstMatch", "HighlightFirstMatch"));
                items.Add(new DesignerActionPropertyItem("ShowSearchButton", "ShowSearchButton"));

                CopyActionItemsTo(base.GetSortedActionItems(), items);
                return items;
            }
        }

        /// <summary>
        /// DataModelID is listed only when an OData source is set; the text and value field items
        /// are always part of this collection.
        /// </summary>
        protected DesignerActionItemCollection DataBindingActionItems
        {
            get
            {
                DesignerActionItemCollection items = new DesignerActionItemCollection();

                if (IsBoundToODataSource)
                {
                    items.Add(new DesignerActionPropertyItem("DataModelID", "DataModelID"));
                }

                items.Add(new DesignerActionPropertyItem("DataTextField", "DataTextField"));
                items.Add(new DesignerActionPropertyItem("DataValueField", "DataValueField"));

                return items;
            }
        }

        /// <summary>
        /// The setter maps the "(None)" entry to an empty string, so choosing it clears the OData
        /// binding; e.g. "(None)" stores "" while "ds1" stores "ds1". The value is written through
        /// the property descriptor found by name on the control.
        /// </summary>
        [TypeConverter(typeof(ODataSourceIDTypeConverter))]
        public string ODataSourceID
        {
            set
            {
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(DataBoundControl)["ODataDataSourceID"];
                if (value != "(None)")
                {
                    descriptor.SetValue(DataBoundControl, value);
                }
                else
                {
                    descriptor.SetValue(DataBoundControl, "");
                }
            }
            get { return DataBoundControl.ODataDataSourceID; }
        }

        protected override string ProductName
        {
            get { return "SearchBox"; }
        }

        #endregion Properties

        #region DataBinding

        /// <summary>
        /// The getter reads the designer's forwarding property, which reads the control; the setter
        /// goes through the base class SetPropertyValue by property name.
        /// </summary>
        [Editor(typeof(ODataModelFieldEditor), typeof(UITypeEditor))]
        public virtual string DataModelID
        {
            set
            {
                SetPropertyValue("DataModelID", value);
            }
            get { return _designer.DataModelID; }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataTextField
        {
            set
            {
                SetPropertyValue("DataTextField", value);
            }
            get { return _designer.DataTextField; }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataValueField
        {
            set
            {
                SetPropertyValue("DataValueField", value);
            }
            get { return _designer.DataValueField; }
        }

        #endregion

        #region Behavior

        /// <summary>
        /// The behavior properties read the control directly and write through its property
        /// descriptor instead of assigning the property. For a sited component this raises the
        /// design-time change notifications that a plain assignment would bypass.
        /// </summary>
        public SearchBoxFilter Filter
        {
            get { return SearchBox.Filter; }
            set { TypeDescriptor.GetProperties(Component)["Filter"].SetValue((RadSearchBox)Component, value); }
        }

        public int MinFilterLength
        {
            get { return SearchBox.MinFilterLength; }
            set { TypeDescriptor.GetProperties(Component)["MinFilterLength"].SetValue((RadSearchBox)Component, value); }
        }

        public int MaxResultCount
        {
            get { return SearchBox.MaxResultCount; }
            set { TypeDescriptor.GetProperties(Component)["MaxResultCount"].SetValue((RadSearchBox)Component, value); }
        }

        public string EmptyMessage
        {
            get { return SearchBox.EmptyMessage; }
            set { TypeDescriptor.GetProperties(Component)["EmptyMessage"].SetValue((RadSearchBox)Component, value); }
        }

        public bool EnableAutoComplete
        {
            get { return SearchBox.EnableAutoComplete; }
            set { TypeDescriptor.GetProperties(SearchBox)["EnableAutoComplete"].SetValue(SearchBox, value); }
        }

        public bool HighlightFirstMatch
        {
            get { return SearchBox.HighlightFirstMatch; }
            set { TypeDescriptor.GetProperties(SearchBox)["HighlightFirstMatch"].SetValue(SearchBox, value); }
        }

        public bool ShowSearchButton
        {
            get { return SearchBox.ShowSearchButton; }
            set { TypeDescriptor.GetProperties(SearchBox)["ShowSearchButton"].SetValue(SearchBox, value); }
        }

        public Unit LabelWidth
        {
            get { return SearchBox.LabelWidth; }
            set { TypeDescriptor.GetProperties(SearchBox)["LabelWidth"].SetValue(SearchBox, value); }
        }

        /// <summary>
        /// Hard cast of the action list's component; throws InvalidCastException if the component
        /// is not a RadSearchBox.
        /// </summary>
        public RadSearchBox SearchBox
        {
            get { return (RadSearchBox)Component; }
        }

        #endregion
    }

    /// <summary>
    /// Control designer for RadSearchBox built on the data-bound control designer, adding an OData
    /// source lookup and shadowed data-field properties.
    /// </summary>
    public class RadSearchBoxDesigner : System.Web.UI.Design.WebControls.DataBoundControlDesigner, IODataBoundDesigner
    {
        #region Ctor

        public RadSearchBoxDesigner()
            : base()
        { }

        #endregion Ctor

        #region Fields

        /// <summary>
        /// Set in Initialize. The DataTextField, DataValueField and DataModelID properties below
        /// dereference it, so they are only usable after Initialize has run.
        /// </summary>
        private RadSearchBox _radSearchBox;

        #endregion Fields

        #region Properties

        protected internal RadSearchBox RadSearchBoxComponent
        {
            get
            {
                return (RadSearchBox)Component;
            }
        }

        /// <summary>
        /// Returns a new action list on each read, so no list state carries over between reads of
        /// ActionLists.
        /// </summary>
        protected virtual RadSearchBoxActionList ActionList
        {
            get
            {
                return new RadSearchBoxActionList(this);
            }
        }

        /// <summary>
        /// Base initialization runs first so Component is set; the control is then cached and
        /// template editing is switched on in the view flags.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            _radSearchBox = (RadSearchBox)component;
            SetViewFlags(ViewFlags.TemplateEditing, true);
        }

        /// <summary>
        /// Tells the base designer to render design-time markup from a temporary copy of the
        /// control rather than from the live instance.
        /// </summary>
        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Regenerates the design-time HTML before the base class handles the refreshed schema.
        /// </summary>
        protected override void OnSchemaRefreshed()
        {
            UpdateDesignTimeHtml();
            base.OnSchemaRefreshed();
        }

        /// <summary>
        /// Keeps the base designer's lists and appends the search-box list after them.
        /// </summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = new DesignerActionListCollection();
                actionLists.AddRange(base.ActionLists);
                actionLists.Add(ActionList);
                return actionLists;
            }
        }

        /// <summary>
        /// Refreshes the data source schema first when its designer allows it. It then defers to
        /// the base binding only for a classic DataSourceID; a control bound solely through an
        /// OData source skips base.DataBind.
        /// </summary>
        protected override void DataBind(BaseDataBoundControl dataBoundControl)
        {
            if (DataSourceDesigner != null && DataSourceDesigner.CanRefreshSchema)
            {
                DataSourceDesigner.RefreshSchema(true);
            }

            RadSearchBox ctrl = (RadSearchBox)dataBoundControl;

            if (!String.IsNullOrEmpty(ctrl.DataSourceID))
            {
                base.DataBind(ctrl);
            }
        }

        #endregion Properties

        #region PreFilterProperties

        /// <summary>
        /// Replaces the three data-field descriptors with ones declared on this designer type that
        /// carry DataFieldConverter. The property grid then edits them through the forwarding
        /// properties below.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            Attribute[] fieldAttributes = new Attribute[] { new TypeConverterAttribute(typeof(DataFieldConverter)) };

            CreateProperty("DataTextField", properties, fieldAttributes);
            CreateProperty("DataValueField", properties, fieldAttributes);
            CreateProperty("DataModelID", properties, fieldAttributes);
        }

        /// <summary>
        /// Precondition: propertyName must already be in the dictionary, otherwise prop is null and
        /// reading prop.Name throws.
        /// </summary>
        protected void CreateProperty(string propertyName, IDictionary properties, Attribute[] attributes)
        {
            PropertyDescriptor prop = (PropertyDescriptor)properties[propertyName];
            properties[prop.Name] = TypeDescriptor.CreateProperty(this.GetType(), prop, attributes);
        }

        #endregion

        #region DataBinding

        public string DataTextField
        {
            get { return _radSearchBox.DataTextField; }
            set { _radSearchBox.DataTextField = value; }
        }

        public string DataValueField
        {
            get { return _radSearchBox.DataValueField; }
            set { _radSearchBox.DataValueField = value; }
        }

        public string DataModelID
        {
            get { return _radSearchBox.DataModelID; }
            set { _radSearchBox.DataModelID = value; }
        }

        /// <summary>
        /// Searches every component in the root designer's container and returns the first
        /// RadODataDataSource whose ID equals the control's ODataDataSourceID. Returns null when
        /// none matches or when the component is not a RadDataBoundControl.
        /// </summary>
        public RadODataDataSource ODataSourceControl
        {
            get
            {
                if (Component is RadDataBoundControl)
                {
                    foreach (IComponent comp in RootDesigner.Component.Site.Container.Components)
                    {
                        if (typeof(RadODataDataSource).IsInstanceOfType(comp) && ((RadODataDataSource)comp).ID == ((RadDataBoundControl)Component).ODataDataSourceID)
                        {
                            return (RadODataDataSource)comp;
                        }
                    }
                }

                return null;
            }
        }

        #endregion
    }
}
