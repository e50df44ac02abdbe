/*
 * Supplies the design-time smart-tag panel for the scheduler control, plus the converters and
 * collection editor that its resource-type and data-field properties use. The action list shows
 * each panel property by name and reads it from the scheduler designer. It writes changes back
 * through SetPropertyValue or the property descriptors. Which entries appear depends on two
 * things: whether the scheduler supports OData and whether a data source is set. The resource-type
 * editor wraps each edit in a designer transaction with change notifications. It also watches its
 * own property grid to handle data-source choices and to reject duplicate names. The field and
 * data-source converters point the base converters at the scheduler being edited rather than at
 * the edited item.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    public class RadSchedulerDesignerActionList : RadWebControlDesignerActionList, IODataActionList
    {
        /// <summary>
        /// Kept as the concrete scheduler designer, because field values and the wizard come from
        /// its own members and not from the base action list.
        /// </summary>
        private RadSchedulerDesigner _designer;

        public RadSchedulerDesignerActionList(RadSchedulerDesigner designer)
            : base(designer, designer.Component)
        {
            _designer = designer;
        }

        protected override string ProductName
        {
            get
            {
                return "Scheduler";
            }
        }

        #region Properties

        /// <summary>
        /// Null when the designed component is not a RadScheduler, because this uses an "as" cast.
        /// </summary>
        protected SelleZo.Rad.Web.UI.RadScheduler RadSchedulerComponent
        {
            get
            {
                return this._designer.Component as SelleZo.Rad.Web.UI.RadScheduler;
            }
        }

        public SelleZo.Rad.Web.UI.RadDataBoundControl DataBoundControl
        {
            get
            {
                return _designer.Component as SelleZo.Rad.Web.UI.RadDataBoundControl;
            }
        }

        #endregion

        /// <summary>
        /// Property items find their public property on this list by the string given, and the
        /// method item finds ShowWizardForm2 by name. Renaming any of those members removes or
        /// breaks its panel entry.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // The OData source picker is offered only when the scheduler reports OData support,
            // whether or not a source is already chosen.
            if (this.RadSchedulerComponent.SupportsOData)
            {
                DesignerActionPropertyItem odataSourceIDItem = new DesignerActionPropertyItem("ODataSourceID", "Choose OData Source", "Data Binding", "Connects to existing data source.");

                items.Add(odataSourceIDItem);
            }

            // The field mappings are shown only after some data source is set, either a
            // DataSourceID or an OData source.
            if (IsDataBound)
            {
                // DataModelID applies only to OData binding, so it is left out when the control is
                // bound through an ordinary DataSourceID.
                if (IsBoundToODataSource)
                {
                    items.Add(new DesignerActionPropertyItem("DataModelID", "DataModelID"));
                }
                items.Add(new DesignerActionPropertyItem("DataKeyField", "DataKeyField"));

                items.Add(new DesignerActionPropertyItem("DataStartField", "DataStartField"));

                items.Add(new DesignerActionPropertyItem("DataEndField", "DataEndField"));

                items.Add(new DesignerActionPropertyItem("DataSubjectField", "DataSubjectField"));

                items.Add(new DesignerActionPropertyItem("DataDescriptionField", "DataDescriptionField"));

                items.Add(new DesignerActionPropertyItem("DataReminderField", "DataReminderField"));

                items.Add(new DesignerActionPropertyItem("DataRecurrenceField", "DataRecurrenceField"));

                items.Add(new DesignerActionPropertyItem("DataRecurrenceParentKeyField", "DataRecurrenceParentKeyField"));
            }

            // The final true also lists the wizard as a designer verb, so it shows up outside the
            // smart-tag panel as well.
            items.Add(new DesignerActionMethodItem(this, "ShowWizardForm2", "Open Configuration Wizard", "Wizard", true));

            // The base class's items are merged with this list, so the scheduler-specific entries
            // sit beside the common ones.
            CopyActionItemsTo(base.GetSortedActionItems(), items);

            return items;
        }

        #region Resouce Types

        /// <summary>
        /// This is opened in ResourceTypeCollectionEditor, which finds the same collection again
        /// through this property when the panel is its context instance.
        /// </summary>
        [Editor(typeof(ResourceTypeCollectionEditor), typeof(UITypeEditor))]
        public SelleZo.Rad.Web.UI.ResourceTypeCollection ResourceTypes
        {
            get { return ((SelleZo.Rad.Web.UI.RadScheduler)Component).ResourceTypes; }
        }
        #endregion

        /// <summary>
        /// The type converter supplies the list of choices. The setter turns its "(None)" entry
        /// into an empty ID.
        /// </summary>
        [IDReferenceProperty(typeof(DataSourceControl)), TypeConverter(typeof(ODataSourceIDTypeConverter))]
        public string ODataSourceID
        {
            get
            {
                return DataBoundControl.ODataDataSourceID;
            }
            set
            {
                // Writing through the component's property descriptor, not the property itself,
                // lets the designer host see the change.
                PropertyDescriptor propODataSourceID = TypeDescriptor.GetProperties(DataBoundControl)["ODataDataSourceID"];
                if (value != "(None)")
                {
                    propODataSourceID.SetValue(DataBoundControl, value);
                }
                else
                {
                    propODataSourceID.SetValue(DataBoundControl, string.Empty);
                }
                // Choosing or clearing an OData source always empties DataSourceID, so the two
                // kinds of binding are never left set together from this panel.
                SetPropertyValue("DataSourceID", string.Empty);
            }
        }

        [Editor(typeof(ODataModelFieldEditor), typeof(UITypeEditor))]
        public virtual string DataModelID
        {
            get
            {
                return _designer.DataModelID;
            }
            set
            {
                SetPropertyValue("DataModelID", value);
            }
        }

        #region DataFields

        /// <summary>
        /// Each data-field property reads its current value from the designer and writes through
        /// SetPropertyValue under the same name. The name string must match the scheduler property.
        /// </summary>
        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataKeyField
        {
            get
            {
                return _designer.DataKeyField;
            }
            set
            {
                SetPropertyValue("DataKeyField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataStartField
        {
            get
            {
                return _designer.DataStartField;
            }
            set
            {
                SetPropertyValue("DataStartField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataEndField
        {
            get
            {
                return _designer.DataEndField;
            }
            set
            {
                SetPropertyValue("DataEndField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataSubjectField
        {
            get
            {
                return _designer.DataSubjectField;
            }
            set
            {
                SetPropertyValue("DataSubjectField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataDescriptionField
        {
            get
            {
                return _designer.DataDescriptionField;
            }
            set
            {
                SetPropertyValue("DataDescriptionField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataReminderField
        {
            get
            {
                return _designer.DataReminderField;
            }
            set
            {
                SetPropertyValue("DataReminderField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataRecurrenceField
        {
            get
            {
                return _designer.DataRecurrenceField;
            }
            set
            {
                SetPropertyValue("DataRecurrenceField", value);
            }
        }

        [Editor(typeof(DataFieldEditor), typeof(UITypeEditor))]
        public string DataRecurrenceParentKeyField
        {
            get
            {
                return _designer.DataRecurrenceParentKeyField;
            }
            set
            {
                SetPropertyValue("DataRecurrenceParentKeyField", value);
            }
        }

        /// <summary>
        /// Reached only by reflection from the wizard action item registered in
        /// GetSortedActionItems. It just hands off to the designer's wizard.
        /// </summary>
        protected void ShowWizardForm2()
        {
            _designer.ShowWizardForm();
        }

        /// <summary>
        /// True when either binding is present. For example, an empty DataSourceID with an OData
        /// source set on a scheduler that supports OData still counts as bound.
        /// </summary>
        protected bool IsDataBound
        {
            get
            {
                return (!string.IsNullOrEmpty(_designer.DataSourceID) || IsBoundToODataSource);
            }
        }

        /// <summary>
        /// Both conditions must hold. An ODataDataSourceID of "Src" on a scheduler with
        /// SupportsOData false gives false, so stale OData IDs are ignored.
        /// </summary>
        public virtual bool IsBoundToODataSource
        {
            get
            {
                return (!string.IsNullOrEmpty(DataBoundControl.ODataDataSourceID) && RadSchedulerComponent.SupportsOData);
            }
        }

        #endregion
    }

    /// <summary>
    /// Lists field names for a resource property. It uses the scheduler's data source, not the item
    /// being edited.
    /// </summary>
    public class ResourceForeignKeyDataFieldConverter : System.Web.UI.Design.DataFieldConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // A new context is built around the current component so the base DataFieldConverter
            // resolves fields against the scheduler's data source.
            DesignSurfaceFacade designSurface = new DesignSurfaceFacade(context);

            TypeDescriptorContext schedulerContext = new TypeDescriptorContext(designSurface.CurrentComponent);

            var values = base.GetStandardValues(schedulerContext);

            return values;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return context != null;
        }
    }
    /// <summary>
    /// Collection editor for the scheduler's resource types. It names new items, wraps edits in a
    /// designer transaction, and hooks the form's property grid to check values after each change.
    /// </summary>
    public class ResourceTypeCollectionEditor : CollectionEditor
    {
        public ResourceTypeCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override CollectionForm CreateCollectionForm()
        {
            var form = base.CreateCollectionForm();
            // The grid is found by control name anywhere in the form's control tree. Its
            // PropertyValueChanged event is the only hook for validating single edits.
            var propertyBrowser = (System.Windows.Forms.PropertyGrid)FindControl(form, "propertyBrowser");

            propertyBrowser.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(OnPropertyValueChanged);

            return form;
        }

        /// <summary>
        /// Without a known owning collection, creation falls back to the base editor and no default
        /// name is assigned.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            if (ResourceTypes == null)
                return base.CreateInstance(itemType);

            // New items are numbered by the current count. With two existing types, the new one is
            // named "Resource Type 2". Deleting items can therefore lead to a name that already
            // exists, which the Name check catches on the next rename.
            return new UI.ResourceType()
                {
                    Name = "Resource Type " + ResourceTypes.Count
                };
        }

        /// <summary>
        /// Finds the collection from whatever launched the editor, either the scheduler's smart-tag
        /// list or the scheduler itself. Any other instance gives null.
        /// </summary>
        UI.ResourceTypeCollection ResourceTypes
        {
            get
            {
                UI.ResourceTypeCollection types = null;
                if (Context.Instance is RadSchedulerDesignerActionList)
                {
                    types = ((RadSchedulerDesignerActionList)Context.Instance).ResourceTypes;
                }
                else if (Context.Instance is SelleZo.Rad.Web.UI.RadScheduler)
                {
                    types = ((SelleZo.Rad.Web.UI.RadScheduler)Context.Instance).ResourceTypes;
                }
                return types;
            }
        }

        /// <summary>
        /// With no service provider there is no host to edit against, so the value comes back
        /// unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            object resultValue = value;
            if (provider == null)
            {
                return resultValue;
            }
            DesignSurfaceFacade designSurface = new DesignSurfaceFacade(provider);

            DesignerTransaction transaction = null;

            IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));

            IComponent currentComponent = designSurface.CurrentComponent;

            // All collection changes become one undoable unit named "ResourceTypes".
            transaction = host.CreateTransaction("ResourceTypes");

            try
            {
                IComponentChangeService cs = (IComponentChangeService)provider.GetService(typeof(IComponentChangeService));

                // The changing/changed pair surrounds the whole collection edit so the designer
                // persists the new collection. Changed is raised in the finally block, so it
                // follows Changing even if the edit throws.
                cs.OnComponentChanging(currentComponent, null);

                try
                {
                    resultValue = base.EditValue(context, provider, value);
                }
                finally
                {
                    cs.OnComponentChanged(currentComponent, null, null, null);
                }

                // Committed only when the edit and both notifications succeed. Any exception
                // cancels the transaction, and the incoming value (or any result already obtained)
                // is returned.
                transaction.Commit();
            }
            catch
            {
                transaction.Cancel();
            }

            return resultValue;
        }

        /// <summary>
        /// Runs after each edit in the collection form's grid. It rewrites the value when a special
        /// data-source entry is picked or a duplicate name is typed.
        /// </summary>
        private void OnPropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            var propertyGrid = (System.Windows.Forms.PropertyGrid)s;
            if (e.ChangedItem.Label == "DataSourceID")
            {

                // Choosing the entry that matches the DataSourceIDChromeConverter_NewDataSource
                // resource opens the create-data-source dialog. The new ID is stored, or the
                // previous ID is restored if the dialog returns nothing.
                if (((string)e.ChangedItem.Value) == SystemStringResource.GetString("DataSourceIDChromeConverter_NewDataSource"))
                {

                    DesignSurfaceFacade designSurface = new DesignSurfaceFacade(Context);

                    string value;
                    IComponent currentComponent = designSurface.CurrentComponent;
                    designSurface.ShowCreateDataSourceDialog(currentComponent, out value);
                    if (!string.IsNullOrEmpty(value))
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(propertyGrid.SelectedObject, value);
                    }
                    else
                    {
                        e.ChangedItem.PropertyDescriptor.SetValue(propertyGrid.SelectedObject, e.OldValue);
                    }
                }
                // The entry matching DataSourceIDChromeConverter_NoDataSource is stored as an
                // empty string rather than as the display text.
                if ((string)e.ChangedItem.Value == SystemStringResource.GetString("DataSourceIDChromeConverter_NoDataSource"))
                {
                    e.ChangedItem.PropertyDescriptor.SetValue(propertyGrid.SelectedObject, string.Empty);
                }
            }
            else if (e.ChangedItem.Label == "Name")
            {
                UI.ResourceType currentItem = (UI.ResourceType)propertyGrid.SelectedObject;

                bool isItemDuplicated = false;

                // Items are compared by reference, so the edited item never counts as a duplicate
                // of itself.
                foreach (UI.ResourceType item in ResourceTypes)
                {
                    if (item.Name == currentItem.Name && item != currentItem)
                        isItemDuplicated = true;
                }

                // A clash shows a message and puts back the previous name, so names stay unique
                // within the collection.
                if (isItemDuplicated)
                {
                    System.Windows.Forms.MessageBox.Show("There is already a resource type with name \"" + e.ChangedItem.Value + "\"");
                    e.ChangedItem.PropertyDescriptor.SetValue(propertyGrid.SelectedObject, e.OldValue);
                }
            }
        }

        /// <summary>
        /// Depth-first search. Each child's name is checked before its own children are searched.
        /// The first match wins, and null means no control in the tree has that name.
        /// </summary>
        System.Windows.Forms.Control FindControl(System.Windows.Forms.Control parent, string name)
        {
            foreach (System.Windows.Forms.Control control in parent.Controls)
            {
                if (control.Name == name) return control;

                var found = FindControl(control, name);

                if (found != null)
                    return found;
            }

            return null;
        }
    }
    /// <summary>
    /// Offers the field names of the data source named by the edited ResourceType's DataSourceID.
    /// </summary>
    public class ResourceTypeDataFieldConverter : System.Web.UI.Design.DataFieldConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context == null)
                return base.GetStandardValues(context);

            // The instance must be a ResourceType, because its DataSourceID chooses the data
            // source to read.
            UI.ResourceType resourceType = (UI.ResourceType)context.Instance;

            DesignSurfaceFacade designSurface = new DesignSurfaceFacade(context);

            // The ID is looked up relative to the scheduler being designed. If no control matches,
            // the base converter's default values are used.
            IComponent sourceControl = designSurface.FindControl(designSurface.CurrentComponent, resourceType.DataSourceID);

            if (sourceControl == null)
            {
                return base.GetStandardValues(context);
            }

            System.Web.UI.Design.IDataSourceDesigner sourceDesigner = (System.Web.UI.Design.IDataSourceDesigner)designSurface.GetDesigner(sourceControl);

            // The empty view name asks for the data source's default view. A null schema falls
            // back to the base values.
            System.Web.UI.Design.IDataSourceViewSchema schema = sourceDesigner.GetView(string.Empty).Schema;

            if (schema == null)
            {
                return base.GetStandardValues(context);
            }

            var fieldNames = new System.Collections.Generic.List<string>();
            foreach (System.Web.UI.Design.IDataSourceFieldSchema item in schema.GetFields())
            {
                fieldNames.Add(item.Name);
            }

            // Field names keep the schema's order. A schema with no fields gives an empty list.
            return new TypeConverter.StandardValuesCollection(fieldNames);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return context != null;
        }
    }
    /// <summary>
    /// Lists data source IDs for a ResourceType. The scheduler is passed as the context instance so
    /// the base converter looks up sources from the scheduler rather than from the edited item.
    /// </summary>
    public class ResourceTypeDataSourceIDConverter : System.Web.UI.Design.WebControls.DataSourceIDConverter
    {
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context == null)
                return base.GetStandardValues(context);

            DesignSurfaceFacade designSurface = new DesignSurfaceFacade(context);

            TypeDescriptorContext schedulerContext = new TypeDescriptorContext(designSurface.CurrentComponent);

            var values = base.GetStandardValues(schedulerContext);

            return values;
        }
    }
}
