/*
 * Adapts the designer smart tag of data-bound web controls to the form designer, depending on the
 * auto-managed data source option. DataBoundControlDesignerAdapter reads that option through
 * IFormDesignerOptionService. When the option is on and an IDataControlExtenderService is
 * available, PreFilterActionLists swaps the framework's DataBoundControlActionList for
 * AutoManagedDataSourceDataBoundControlActionList, which offers connect and disconnect commands
 * that the extender service carries out. When the swap does not happen, FilterActionList wraps
 * that list in DataBoundControlDesignerActionListWrapper, which keeps only the DataSourceID
 * property item and attaches a client script call to it. With the option on, FilterProperties also
 * hides DataSourceID and DataMember from the property grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;

namespace SelleZo.Sequence.Forms.Design.Adapters
{
    /// <summary>
    /// Smart tag list that offers at most one of two data model commands, chosen from the extender
    /// service's view of the control and of its current data source.
    /// </summary>
    public class AutoManagedDataSourceDataBoundControlActionList : DesignerActionList
    {
        /// <summary>
        /// Data source found for the control when the list was built; may be null, which counts as
        /// no data model source.
        /// </summary>
        private IComponent dataSource;
        private IDataControlExtenderService service;

        internal AutoManagedDataSourceDataBoundControlActionList(IComponent component, IComponent dataSource, IDataControlExtenderService service)
        : base(component)
        {
            this.dataSource = dataSource;
            this.service = service;
        }

        /// <summary>
        /// Chooses the command from two checks. With no data source, or one the service does not
        /// accept as a data model, only Connect is shown. With an accepted source and a control
        /// that is not bound-applicable, only Disconnect is shown. With both checks true, neither
        /// command is shown. For example, dataSource null gives isDataSource false, so the list
        /// holds only "Connect to Data Model".
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            bool isBoundControlApplicable = service.IsBoundControlApplicable(this.Component);
            bool isDataSource = (this.dataSource != null) ? service.IsDataModelApplicable(this.dataSource) : false;

            if (!isDataSource)
            {
                DesignerActionMethodItem actionItem = new DesignerActionMethodItem(
                    this,
                    "ConnectToDataModel",
                    "Connect to Data Model",
                    "Data"
                );

                items.Add(actionItem);
            }
            else if (!isBoundControlApplicable)
            {
                DesignerActionMethodItem actionItem = new DesignerActionMethodItem(
                    this,
                    "DisconnectFromDataModel",
                    "Disconnect from Data Model",
                    "Data"
                );

                items.Add(actionItem);
            }

            // A link to the data source component is added only when the control's type exposes a
            // DataSourceID property.
            if (isDataSource && TypeDescriptor.GetProperties(Component.GetType())["DataSourceID"] != null)
            {
                items.Add(new DesignerActionAssociationItem("Data", dataSource));
            }

            foreach (DesignerActionItem item in items)
            {
                // Every item returned here is flagged with the wrapper's safe-item key. The items
                // are new, so the key cannot already be present and Add does not throw.
                item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }

            return items;
        }

        /// <summary>
        /// Invoked by name through the "ConnectToDataModel" method item above, so renaming this
        /// method breaks the smart tag command.
        /// </summary>
        public void ConnectToDataModel()
        {
            service.ConnectToDataModel(this.Component);
        }

        /// <summary>
        /// Invoked by name through the "DisconnectFromDataModel" method item, so its name must stay
        /// in step with that string.
        /// </summary>
        public void DisconnectFromDataModel()
        {
            service.DisconnectFromDataModel(this.Component);
        }
    }


    /// <summary>
    /// Reduces a wrapped stock action list to its first DataSourceID property item and adds a
    /// client-side handler to it. Every other item is dropped.
    /// </summary>
    public class DataBoundControlDesignerActionListWrapper : DesignerActionListWrapper
    {
        private DataBoundControlDesignerAdapter adapter;


        public DataBoundControlDesignerActionListWrapper(DataBoundControlDesignerAdapter adapter, DesignerActionList actionList)
            : base(actionList)
        {
            this.adapter = adapter;
        }

        protected DataBoundControlDesignerAdapter Adapter
        {
            get { return this.adapter; }
        }


        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            foreach (DesignerActionItem item in this.ActionList.GetSortedActionItems())
            {
                DesignerActionPropertyItem propertyActionItem = item as DesignerActionPropertyItem;
                if (propertyActionItem != null && propertyActionItem.MemberName == "DataSourceID")
                {
                    // Derived classes can supply a script value for the last argument. The base
                    // returns null, which becomes the literal null in the generated call.
                    string clientState = this.GetClientDesignerActionStateCallback(propertyActionItem);

                    // $elementid$ and $relatedelementid$ are emitted verbatim as placeholders, not
                    // resolved here.
                    item.Properties["OnClientEvent"] = string.Format(
                        "javascript:chooseDataSourceHelper(\"{0}\", \"{1}\", \"{2}\", this, {3});",
                        "$elementid$", "$relatedelementid$", "DataSourceID",
                        (string.IsNullOrEmpty(clientState) ? "null" : clientState)
                    );

                    items.Add(item);
                    // Stops at the first DataSourceID item, so the result holds one item or none.
                    break;
                }
            }

            return items;
        }

        /// <summary>
        /// Hook for derived wrappers. Returning null or an empty string makes the script receive
        /// null.
        /// </summary>
        protected virtual string GetClientDesignerActionStateCallback(DesignerActionPropertyItem actionItem)
        {
            return null;
        }

        /// <summary>
        /// Overload for method items. GetSortedActionItems in this class never calls it.
        /// </summary>
        protected virtual string GetClientDesignerActionStateCallback(DesignerActionMethodItem actionItem)
        {
            return null;
        }
    }

    public class DataBoundControlDesignerAdapter : WebControlDesignerAdapter
    {
        public DataBoundControlDesignerAdapter(System.Web.UI.Control control, IFormElement element, DesignerRegionAdapter regionAdapter)
            : base(control, element, regionAdapter)
        {

        }

        protected internal override System.Collections.Generic.IList<DesignerActionListWrapper> ActionLists
        {
            get
            {
                return base.ActionLists;
            }
        }

        /// <summary>
        /// False when the host offers no option service, so auto-management is off by default.
        /// </summary>
        protected internal bool AutoManageDataSource
        {
            get
            {
                var service = GetService(typeof(IFormDesignerOptionService)) as IFormDesignerOptionService;
                return service != null && service.Options.AutoManageDataSource;

            }
        }

        /// <summary>
        /// The stock data-bound action list is recognized by full type name plus the System.Design
        /// assembly rather than by a type reference. Other lists go to the base filter.
        /// </summary>
        protected override DesignerActionListWrapper FilterActionList(DesignerActionList actionList)
        {
            Type type = actionList.GetType();

            if (type.FullName == "System.Web.UI.Design.WebControls.DataBoundControlActionList" && type.Assembly == typeof(System.Web.UI.Design.WebControls.DataBoundControlDesigner).Assembly)
            {
                return new DataBoundControlDesignerActionListWrapper(this, actionList);
            }

            return base.FilterActionList(actionList);
        }

        /// <summary>
        /// The replacement runs only when the option is on, the extender service exists, and the
        /// control has either no data source or one the service accepts as a data model. The stock
        /// list is replaced at the same index to keep its position. After a replacement the method
        /// returns without calling the base, so the base pre-filter runs only when nothing was
        /// swapped.
        /// </summary>
        protected override void PreFilterActionLists(DesignerActionListCollection actionLists)
        {
            if (AutoManageDataSource)
            {
                var extenderService = DesignerHost.GetService(typeof(IDataControlExtenderService)) as IDataControlExtenderService;

                if (extenderService != null)
                {

                    var dataSource = ControlDesignerHelper.GetControlDataSource(Component);
                    if (dataSource == null || extenderService.IsDataModelApplicable(dataSource))
                    {

                        for (int i = 0; i < actionLists.Count; i++)
                        {
                            Type type = actionLists[i].GetType();

                            if (type.FullName == "System.Web.UI.Design.WebControls.DataBoundControlActionList" && type.Assembly == typeof(System.Web.UI.Design.WebControls.DataBoundControlDesigner).Assembly)
                            {
                                actionLists.RemoveAt(i);
                                actionLists.Insert(i, new AutoManagedDataSourceDataBoundControlActionList(Component, dataSource, extenderService));
                                return;
                            }
                        }
                    }
                }

            }

            base.PreFilterActionLists(actionLists);
        }

        /// <summary>
        /// With auto-management on, the data source is handled by the extender commands, so the two
        /// binding properties are hidden before the base filtering runs.
        /// </summary>
        protected override void FilterProperties(System.Collections.IDictionary properties)
        {
            if (AutoManageDataSource)
            {
                HideProperty("DataSourceID", properties);
                HideProperty("DataMember", properties);
            }

            base.FilterProperties(properties);
        }
    }
}
