/*
 * Extends the stock designers for list, form, grid and list-view controls. The list control
 * designer swaps the framework's own list-control smart-tag list for ListControlActionList, which
 * edits the data text and value fields and offers an Edit Choices item. After a schema refresh, it
 * can fill those fields from the bound entity type's key and display members inside a designer
 * transaction. The FormView and GridView designers copy the data source's key names into
 * DataKeyNames after a schema refresh, but only when those names differ.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Web.UI.WebControls;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Forms.Design.Web.UI.Editors;
using SelleZo.Sequence.Forms.Web;
using SelleZo.Sequence.Web.UI.Design;

#endregion

namespace System.Web.UI.Design.WebControls
{
    public class ListControlActionList : DesignerActionList
    {
        private ListControlDesignerEx designer;

        public ListControlActionList(ListControlDesignerEx designer, IComponent component)
            : base(component)
        {
            this.designer = designer;
        }

        /// <summary>
        /// Only a non-empty DataSourceID counts as bound here.
        /// </summary>
        protected bool IsDataBound
        {
            get
            {
                return !String.IsNullOrEmpty(designer.DataSourceID);
            }
        }

        [TypeConverter(typeof(ListControlDataFieldConverter))]
        public string DataTextField
        {
            get
            {
                return designer.DataTextField;
            }

            set
            {
                // The value is set through the component's property descriptor instead of by
                // direct assignment, so the change is made the same way as a property-grid edit.
                SetPropertyValue("DataTextField", value);
            }
        }

        [TypeConverter(typeof(ListControlDataFieldConverter))]
        public string DataValueField
        {
            get
            {
                return designer.DataValueField;
            }

            set
            {
                SetPropertyValue("DataValueField", value);
            }
        }

        /// <summary>
        /// Returns false when no designer option service is available.
        /// </summary>
        internal bool AutoManageDataSource
        {
            get
            {
                IFormDesignerOptionService designerOptionsService = (IFormDesignerOptionService)GetService(typeof(IFormDesignerOptionService));
                return designerOptionsService != null && designerOptionsService.Options.AutoManageDataSource;
            }
        }

        /// <summary>
        /// For a bound control, the two field items are added and flagged as safe. Next, they are
        /// appended after the base items. Finally, Edit Choices is appended when the data source is
        /// not auto-managed or the control is unbound. For example, an unbound control ends up with
        /// the base items plus Edit Choices, while a bound control with auto-management on gets the
        /// base items plus the two field items.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection actionItems = new DesignerActionItemCollection();
            if (IsDataBound)
            {
                actionItems.Add(new DesignerActionPropertyItem("DataTextField", "Data Text Field", "Data"));
                actionItems.Add(new DesignerActionPropertyItem("DataValueField", "Data Value Field", "Data"));
                foreach (DesignerActionPropertyItem item in actionItems)
                {
                    item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
                }
            }
            DesignerActionItemCollection coreActionItems = base.GetSortedActionItems();
            CopyActionItemsTo(actionItems, coreActionItems);
            if (!AutoManageDataSource || !IsDataBound)
            {
                DesignerActionItemCollection itemsActionItem = new DesignerActionItemCollection();
                DesignerActionMethodItem methodItem = new DesignerActionMethodItem(this, "ConfigureItems",
                    "Edit Choices");
                methodItem.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
                itemsActionItem.Add(methodItem);
                CopyActionItemsTo(itemsActionItem, coreActionItems);
            }
            // The returned collection is the base one with extra items appended to it, not the
            // local collection built above.
            return coreActionItems;
        }

        public void ConfigureItems()
        {
        }

        protected void SetPropertyValue(string propertyName, string value)
        {
            PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(designer.Component);
            PropertyDescriptor propertyDescriptor = propertyDescriptors[propertyName];
            // The name must match a property the type descriptor exposes on the component.
            propertyDescriptor.SetValue(designer.Component, value);
        }

        /// <summary>
        /// This function will add all actionItems from the sourceCollection to the targetCollection
        /// </summary>
        protected void CopyActionItemsTo(DesignerActionItemCollection sourceCollection, DesignerActionItemCollection targetCollection)
        {
            foreach (DesignerActionItem actionItem in sourceCollection)
            {
                targetCollection.Add(actionItem);
            }
        }
    }

    /// <summary>
    /// Limits the field lists in the data field editor to primitive fields.
    /// </summary>
    internal sealed class ListControlDataFieldConverter : SelleZo.Sequence.Web.UI.Design.DataFieldConverter
    {
        public ListControlDataFieldConverter()
        {
        }

        protected override bool UsePrimitiveFieldsOnly
        {
            get
            {
                return true;
            }
        }
    }

    public class FormViewDesignerEx : FormViewDesigner
    {
        public override bool ViewControlCreated
        {
            get
            {
                return base.ViewControlCreated;
            }
            set
            {
                base.ViewControlCreated = value;
            }
        }

        public override string GetDesignTimeHtml()
        {
            return base.GetDesignTimeHtml();
        }

        protected override void OnSchemaRefreshed()
        {
            UpdateDataKeyNames();
        }

        /// <summary>
        /// DataKeyNames is written only when the key names differ, so an unchanged key set causes
        /// no component change.
        /// </summary>
        private void UpdateDataKeyNames()
        {
            string[] dataKeyNames = ControlDesignerHelper.GetDataKeyNamesFromTargetDataSource(this);
            if (!ControlDesignerHelper.CompareStringArrays(dataKeyNames, ((FormView)Component).DataKeyNames))
            {
                TypeDescriptor.GetProperties(Component)["DataKeyNames"].SetValue(Component, dataKeyNames);
            }
        }
    }

    public class GridViewDesignerEx : GridViewDesigner
    {
        protected override void OnSchemaRefreshed()
        {
            // Works the same way as UpdateDataKeyNames in the FormView designer, but for GridView.
            string[] dataKeyNames = ControlDesignerHelper.GetDataKeyNamesFromTargetDataSource(this);
            if (!ControlDesignerHelper.CompareStringArrays(dataKeyNames, ((GridView)Component).DataKeyNames))
            {
                TypeDescriptor.GetProperties(Component)["DataKeyNames"].SetValue(Component, dataKeyNames);
            }
        }
    }

    public class ListControlDesignerEx : ListControlDesigner
    {
        /// <summary>
        /// Set while SchemaRefreshedCallback changes properties, so that a schema refresh triggered
        /// by those changes is passed straight to the base handler.
        /// </summary>
        private bool ignoreSchemaRefreshedEvent = false;

        public ListItemCollection Items
        {
            get
            {
                return ((ListControl)Component).Items;
            }
        }

        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        protected override bool UseDataSourcePickerActionList
        {
            get
            {
                return true;
            }
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // The replacement descriptor carries RefreshProperties.Repaint, so changing
            // DataSourceID repaints the property grid.
            PropertyDescriptor dataSource = (PropertyDescriptor)properties["DataSourceID"];
            if (dataSource != null)
            {
                dataSource = TypeDescriptor.CreateProperty(this.GetType(), dataSource, RefreshPropertiesAttribute.Repaint);
                properties["DataSourceID"] = dataSource;
            }

            // The Items property is given ListItemsWebUITypeEditor as its web UI type editor.
            PropertyDescriptor items = (PropertyDescriptor)properties["Items"];
            if (items != null)
                properties["Items"] = TypeDescriptor.CreateProperty(items.ComponentType, items,
                    new EditorAttribute(typeof(ListItemsWebUITypeEditor), typeof(IWebUITypeEditor)));
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection actionLists = base.ActionLists;
                {
                    // Removes the first list whose type has the framework's list-control action
                    // list name and lives in ListControlDesigner's assembly. The assembly check
                    // matters because the class in this file has the same full name.
                    for (int i = 0; i < actionLists.Count; i++)
                    {
                        Type listActionListType = actionLists[i].GetType();
                        if (listActionListType.Assembly == typeof(ListControlDesigner).Assembly &&
                            listActionListType.FullName == "System.Web.UI.Design.WebControls.ListControlActionList")
                        {
                            actionLists.RemoveAt(i);
                            break;
                        }
                    }
                }

                // The remaining lists are copied, and this file's action list is added last.
                DesignerActionListCollection actionListCollection = new DesignerActionListCollection();
                actionListCollection.AddRange(actionLists);
                actionListCollection.Add(new ListControlActionList(this, Component));
                return actionListCollection;
            }
        }

        protected override void OnSchemaRefreshed()
        {
            // Outside template mode, and when not re-entered from the callback, the field update
            // runs as one transaction and the control is then repainted. In every case the base
            // handler runs afterwards.
            if (!InTemplateMode && !ignoreSchemaRefreshedEvent)
            {
                // Handle data bindings using a transaction.
                InvokeTransactedChange(Component, new TransactedChangeCallback(SchemaRefreshedCallback),
                    null, "RadGrid_SchemaRefreshedTransaction");

                // Force update, since the value may have changed even if a transaction was used.
                UpdateDesignTimeHtml();
            }
            else
            {
                base.OnSchemaRefreshed();
            }

            base.OnSchemaRefreshed();
        }

        /// <summary>
        /// Reads the "SQ_ControlDesignerActionState" user-data value as a "True" or "False" string;
        /// it must parse as a boolean if present. When the value is true and the data source
        /// supplies an entity schema, the fields are filled from the entity type. When it is true
        /// and the control is unbound or the schema is not an entity schema, both fields are
        /// cleared. When it is absent or false, nothing changes. The callback always returns true.
        /// </summary>
        private bool SchemaRefreshedCallback(object context)
        {
            ignoreSchemaRefreshedEvent = true;
            try
            {
                IEntityDataSourceViewSchema entityDataSourceViewSchema = GetDataSourceSchema() as IEntityDataSourceViewSchema;
                bool designerActions = false;
                IDictionary dictionary = ((IControlDesignerAccessor)Component).UserData;
                if (dictionary != null && dictionary["SQ_ControlDesignerActionState"] != null)
                    designerActions = (Boolean.Parse((string)dictionary["SQ_ControlDesignerActionState"]));
                if (DataSourceID.Length > 0 && entityDataSourceViewSchema != null)
                {
                    if (designerActions)
                    {
                        // The entity type is the declaring type of the first schema property, so a
                        // schema with no properties leaves the fields untouched.
                        EntityType entityType = entityDataSourceViewSchema.GetProperties().Select(p => p.Property.DeclaringType).FirstOrDefault();
                        // For example, an entity with key member Id and display member Name gives
                        // DataValueField "Id" and DataTextField "Name". A missing key or display
                        // member gives an empty string for that field instead.
                        if (entityType != null)
                        {
                            ((ListControl)Component).DataValueField = (entityType.KeyMembers != null && entityType.KeyMembers.Count > 0) ? entityType.KeyMembers[0].Name : string.Empty;
                            ((ListControl)Component).DataTextField = (entityType.DisplayMember != null) ? entityType.DisplayMember.Name : string.Empty;
                        }
                    }
                }
                else if (designerActions)
                {
                    ((ListControl)Component).DataValueField = string.Empty;
                    ((ListControl)Component).DataTextField = string.Empty;
                }
                return true;
            }
            finally
            {
                // The flag is reset in a finally block, so a failure cannot leave later schema
                // refreshes suppressed.
                ignoreSchemaRefreshedEvent = false;
            }
        }

        private IDataSourceViewSchema GetDataSourceSchema()
        {
            // Returns null when the designer has no data source view, so the callback treats the
            // control as unbound.
            DesignerDataSourceView view = DesignerView;
            if (view != null)
            {
                return view.Schema;
            }
            return null;
        }
    }

    public class ListViewDesignerEx : ListViewDesigner
    {
        /// <summary>
        /// Turns off resizing on the design surface for ListView controls.
        /// </summary>
        public override bool AllowResize
        {
            get
            {
                return false;
            }
        }
    }
}
