/*
 * Supplies a designer smart-tag entry that binds a web control to a data field by placing a
 * separate BindableControl extender in the same container, linked to the control through its
 * TargetControlID. GetSortedActionItems builds one Data Field entry, and its client-side script
 * gets the query name, element name and default entity kind from BindableControlDesignTimeHelper.
 * Reading DataField looks up the extender whose TargetControlID matches the control's ID; writing
 * it creates, updates or removes extenders. The control's ID is the only link, so every path needs
 * a non-empty ID and treats an unnamed control as having no extender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design;
using System.Windows.Forms.Design;
using SelleZo.Sequence.Data.Entities;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.DataBinding.Linq;
using SelleZo.Sequence.Forms.Design.Services;
using SelleZo.Sequence.Data.Design;
using SelleZo.Sequence.Data.Design.Xml;
using SelleZo.Sequence.Metadata;
using SelleZo.Sequence.Design.Metadata;
using SelleZo.Sequence.Web.UI.Design;

namespace SelleZo.Sequence.Web.UI.Design
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Web.UI;
    using System.Web.UI.Design;
	using SelleZo.Sequence.Forms.Design;

    /// <summary>
    /// Provides support for creation of bindable control tasks entries.
    /// </summary>
    internal class BindableControlActionList : DesignerActionList
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BindableControlActionList" /> class.
        /// </summary>
        /// <param name="component">The component.</param>
        public BindableControlActionList(IComponent component)
            : base(component)
        { }


        /// <summary>
        /// The drop-down values come from the named converter. The getter returns null when no
        /// matching extender exists. The setter skips the callback when the value is unchanged, so
        /// picking the same field again neither re-creates nor rewrites the extender.
        /// </summary>
        [TypeConverter(typeof(BindableControlDataFieldConverter))]
        public string DataField
        {
            get { return GetBindableControlExtenderDataField(); }
            set
            {
                if (this.DataField != value)
                    SetDataFieldCallback(value);
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            const string dataCategory = "Data";

            //Control
            Control control = (Control)Component;
            // The adapter is looked up once and shared by the three helper calls whose results
            // fill the last three arguments of the client script.
            ControlDesignerAdapter adapter = ControlDesignerAdapter.GetControlDesignerAdapter(control);
            string queryName = BindableControlDesignTimeHelper.GetQueryName(adapter);
            string elementName = BindableControlDesignTimeHelper.GetElementName(adapter);
            string defaultEntityType = BindableControlDesignTimeHelper.GetControlDefaultEntityTypeKind(adapter);

            //Collection
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            // DataField (dropdown list)
            DesignerActionItem dataFieldItem = new DesignerActionPropertyItem("DataField", "Data Field:", dataCategory, "Select data field");
            // Without an ID no extender could be matched back to the control, so the entry only
            // shows a notification instead of opening the field helper.
            if (String.IsNullOrEmpty(control.ID))
                dataFieldItem.Properties["OnClientEvent"] = "javascript:newDataFieldHelperNotification(\"The control must have an ID in order to bind it to the data query.\");";
            else
                dataFieldItem.Properties["OnClientEvent"] = string.Format("javascript:newDataFieldHelper(\"{0}\", \"{1}\", \"DataField\", this, \"{2}\", \"{3}\", \"{4}\");", "$elementid$", "$relatedelementid$", queryName, elementName, defaultEntityType);
            items.Add(dataFieldItem);
            // Each item is flagged with the wrapper's safe-item key set to true; the loop runs
            // after the items are added, so any item added above it is marked.
            foreach (DesignerActionItem item in items)
            {
                item.Properties.Add(DesignerActionListWrapper.SafeDesignerActionItemPropertyKey, true);
            }
            return items;
        }


        #region Action methods
        /// <summary>
        /// Returns true in every branch. An empty value or the "(None)" entry removes every
        /// extender aimed at this control. Any other value updates the first matching extender or,
        /// when none exists, creates one.
        /// </summary>
        private bool SetDataFieldCallback(object context)
        {
            string dataField = (string)context;
            if (string.IsNullOrEmpty(dataField) || dataField == "(None)")
            {
                RemoveBindableControlExtender();
            }
            else
            {
                var bindableControlExtender = GetBindableControlExtender();
                if(bindableControlExtender == null)
                {
                    AddBindableControlExtender(dataField);
                }
                else
                {
                    // The value is set through the property descriptor instead of by direct
                    // assignment, so the designer host's component change notifications fire for
                    // the edit.
                    TypeDescriptor.GetProperties(bindableControlExtender)["DataField"].SetValue(bindableControlExtender, dataField);
                }
            }
            return true;
        }

        /// <summary>
        /// Yields null both when the control has no ID and when no extender targets it; the
        /// DataField setter compares the picked value against this result.
        /// </summary>
        private string GetBindableControlExtenderDataField()
        {
            BindableControl dcExtender = GetBindableControlExtender();
            return dcExtender != null ? dcExtender.DataField : null;
        }

        /// <summary>
        /// Scans the components of the control's container and returns the first BindableControl
        /// whose TargetControlID equals the control's ID, ignoring case under the current culture.
        /// For example, an extender targeting "txtname" matches a control with ID "TxtName". Null
        /// is returned for an empty ID or when no adapter is found.
        /// </summary>
        private BindableControl GetBindableControlExtender()
        {
            Control control = (Control)Component;
            string targetControlID = control.ID;

            if (!String.IsNullOrEmpty(targetControlID))
            {
                ControlDesignerAdapter cda = ControlDesignerAdapter.GetControlDesignerAdapter(control);
                if (cda != null)
                {
                    foreach (object comp in cda.Container.Components)
                    {
                        if (comp is BindableControl)
                        {
                            var btExtender = (BindableControl)comp;
                            if (targetControlID.Equals(btExtender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
                                return btExtender;
                        }
                    }
                }
            }
            return null;
        }

        private void AddBindableControlExtender(string dataField)
        {
            BindableControl dcExtender = null;
            Control target = (Control)Component;
            ControlDesignerAdapter controlAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(target);

            // Make sure the target already have an ID
            string targetControlID = target.ID;
            // Without an ID the extender could never be matched back. The user instead sees an
            // error through the UI service, or gets an InvalidOperationException when that service
            // is absent, and nothing is added.
            if (String.IsNullOrEmpty(targetControlID))
            {
                string errorMessage = "The control must have an ID in order to bind it to the data query.";
                IUIService uiSvc = (IUIService)controlAdapter.DesignerHost.GetService(typeof(IUIService));
                if (uiSvc != null)
                    uiSvc.ShowError(errorMessage);
                else
                    throw new InvalidOperationException(errorMessage);
                return;
            }

            // Create new control extender
            if (controlAdapter != null)
            {
                dcExtender = new BindableControl();
                dcExtender.TargetControlID = targetControlID;
                dcExtender.DataField = dataField;

                // The new extender carries the target's ID and the chosen field, and it is placed
                // in the document right after the target control.
                controlAdapter.RootDesigner.AddControlToDocument(dcExtender, target, ControlLocation.After);
            }
        }

        /// <summary>
        /// Removes every extender aimed at this control, not just the first, so any duplicates in
        /// the container go together.
        /// </summary>
        private void RemoveBindableControlExtender()
        {
            Control target = (Control)Component;

            string targetControlID = target.ID;
            if (!String.IsNullOrEmpty(targetControlID))
            {
                ControlDesignerAdapter controlAdapter = ControlDesignerAdapter.GetControlDesignerAdapter(target);
                if (controlAdapter != null)
                {
                    // Find all data control extenders that are attached to this control
                    List<Control> dcExtenders = new List<Control>();
                    foreach (object comp in controlAdapter.Container.Components)
                    {
                        if (comp is BindableControl)
                        {
                            var btExtender = (BindableControl)comp;
                            if (targetControlID.Equals(btExtender.TargetControlID, StringComparison.CurrentCultureIgnoreCase))
                                dcExtenders.Add(btExtender);
                        }
                    }

                    // Remove all that are found
                    var rootDesigner = controlAdapter.RootDesigner;
                    // Removal starts only after the scan has finished, so the container's
                    // component collection is not altered while it is being enumerated.
                    foreach (Control dcExtender in dcExtenders)
                    {
                        rootDesigner.RemoveControlFromDocument(dcExtender);
                    }
                }
            }
        }

        #endregion

    }
}
