/*
 * Static helpers for control designers, in two groups. The first rewrites entries of a
 * property-descriptor dictionary in place. It swaps a descriptor for a copy that carries extra
 * attributes, so the property grid hides the property, lists it as basic or advanced, or shows
 * another display name. The second works out data binding at design time. It reads a control's
 * DataSourceID and finds the control with that ID, searching the site container first and then
 * each enclosing naming container. It also reads the data source view schema and collects its
 * primary key field names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Forms.Design {

    internal static class ControlDesignerHelper {

        /// <summary>
        /// Replaces the descriptor stored under propertyName with a copy from
        /// TypeDescriptor.CreateProperty that adds Browsable(false), so the grid stops listing it.
        /// A name with no entry leaves the dictionary untouched rather than adding a key.
        /// </summary>
        internal static void HideProperty(string propertyName, IDictionary properties) {
            PropertyDescriptor pd = (PropertyDescriptor)properties[propertyName];
            if (pd != null) {
                properties[propertyName] = TypeDescriptor.CreateProperty(
                    pd.ComponentType, pd, BrowsableAttribute.No);
            }
        }

        /// <summary>
        /// Same lookup-and-replace pattern as HideProperty, but the added attribute is
        /// BasicUIBrowsableAttribute.Yes. The MarkAsAdvancedProperty overloads add
        /// BasicUIBrowsableAttribute.No instead.
        /// </summary>
        internal static void MarkAsBasicProperty(string propertyName, IDictionary properties) {
            PropertyDescriptor pd = (PropertyDescriptor)properties[propertyName];
            if (pd != null) {
                properties[propertyName] = TypeDescriptor.CreateProperty(
                    pd.ComponentType, pd, BasicUIBrowsableAttribute.Yes);
            }
        }

        /// <summary>
        /// Also attaches a DisplayNameAttribute, so the grid shows displayName while the dictionary
        /// key stays propertyName.
        /// </summary>
        internal static void MarkAsBasicProperty(string propertyName, string displayName, IDictionary properties) {
            PropertyDescriptor pd = (PropertyDescriptor)properties[propertyName];
            if (pd != null) {
                properties[propertyName] = TypeDescriptor.CreateProperty(
                    pd.ComponentType, pd, BasicUIBrowsableAttribute.Yes, new DisplayNameAttribute(displayName));
            }
        }

        internal static void MarkAsAdvancedProperty(string propertyName, IDictionary properties) {
            PropertyDescriptor pd = (PropertyDescriptor)properties[propertyName];
            if (pd != null) {
                properties[propertyName] = TypeDescriptor.CreateProperty(
                    pd.ComponentType, pd, BasicUIBrowsableAttribute.No);
            }
        }

        internal static void MarkAsAdvancedProperty(string propertyName, string displayName, IDictionary properties) {
            PropertyDescriptor pd = (PropertyDescriptor)properties[propertyName];
            if (pd != null) {
                properties[propertyName] = TypeDescriptor.CreateProperty(pd.ComponentType, pd,
                    BasicUIBrowsableAttribute.No, new DisplayNameAttribute(displayName));
            }
        }

        /// <summary>
        /// Collects the fields the bound data source's schema flags as primary keys, in schema
        /// order. For fields Id (key), Name and LineNo (key) the result is { "Id", "LineNo" }. No
        /// lookup happens when DataSourceID is empty.
        /// </summary>
        internal static string[] GetDataKeyNamesFromTargetDataSource(DataBoundControlDesigner designer) {
            string[] dataKeyNames = null;
            if (designer.DataSourceID.Length > 0) {
                IDataSourceViewSchema schema = GetDataSourceSchema(designer);
                if (schema != null) {
                    IDataSourceFieldSchema[] fieldSchemas = schema.GetFields();
                    if (fieldSchemas != null && fieldSchemas.Length > 0) {
                        ArrayList keyNamesList = new ArrayList();
                        foreach (IDataSourceFieldSchema fieldSchema in fieldSchemas) {
                            if (fieldSchema.PrimaryKey) {
                                keyNamesList.Add(fieldSchema.Name);
                            }
                        }
                        int count = keyNamesList.Count;
                        if (count > 0) {
                            dataKeyNames = new string[count];
                            keyNamesList.CopyTo(dataKeyNames, 0);
                        }
                    }
                }
            }
            // Callers always get an array. No data source, no schema, no fields or no key fields
            // all give an empty array.
            return dataKeyNames != null ? dataKeyNames : new string[0];
        }

        /// <summary>
        /// Returns null when there is no designer view or when reading Schema throws. The exception
        /// is not passed on: its message goes to the debug service's Fail when the site offers that
        /// service, and is dropped otherwise.
        /// </summary>
        internal static IDataSourceViewSchema GetDataSourceSchema(DataBoundControlDesigner designer) {
            DesignerDataSourceView dsv = designer.DesignerView;
            if (dsv != null) {
                try {
                    return dsv.Schema;
                }
                catch (Exception e) {
                    IComponentDesignerDebugService debugger =
                        (IComponentDesignerDebugService)designer.Component.Site.
                        GetService(typeof(IComponentDesignerDebugService));
                    if (debugger != null) {
                        debugger.Fail(String.Format(
                            "An exception was thrown when calling '{0}'. The exception message is:\n\n{1}",
                            "DesignerDataSourceView.Schema", e.Message));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the control's designer adapter for its naming container's designer. A component
        /// that is not a Control, or a control without an adapter, gives null.
        /// </summary>
        internal static IDesigner GetNamingContainerDesigner(IComponent component) {
            Control control = component as Control;
            if (control != null) {
                IControlDesignerView controlView = ControlDesignerAdapter.GetControlDesignerAdapter(control);
                if (controlView != null) {
                    return controlView.NamingContainerDesigner;
                }
            }
            return null;
        }

        internal static IComponent GetNamingContainer(IComponent component) {
            IDesigner designer = GetNamingContainerDesigner(component);
            if (designer != null) {
                return designer.Component;
            }
            return null;
        }

        internal static IComponent GetControlDataSource(IComponent component) {
            string dataSourceID = GetControlDataSourceID(component);
            if (!String.IsNullOrEmpty(dataSourceID)) {
                return GetControlDataSource(component, dataSourceID);
            }
            return null;
        }

        /// <summary>
        /// Searches outward for a Control whose ID equals dataSourceID. The component's site
        /// container is scanned first. If nothing matches, the search repeats from the naming
        /// container, then from that container's naming container, and so on. It ends with null at
        /// a level with no site or container, or when no naming container is left.
        /// </summary>
        internal static IComponent GetControlDataSource(IComponent component, string dataSourceID) {
            if (component.Site != null && component.Site.Container != null) {
                foreach (IComponent comp in component.Site.Container.Components) {
                    Control ctrl = comp as Control;
                    // The match ignores case under the current culture, so "OrdersSource" finds a
                    // control with ID "orderssource". Components that are not Controls are
                    // skipped.
                    if (ctrl != null && dataSourceID.Equals(ctrl.ID, StringComparison.CurrentCultureIgnoreCase)) {
                        return ctrl;
                    }
                }
                IComponent namingContainer = GetNamingContainer(component);
                if (namingContainer != null) {
                    return GetControlDataSource(namingContainer, dataSourceID);
                }
            }
            return null;
        }

        /// <summary>
        /// Only three control families expose DataSourceID here, tested in this order:
        /// DataBoundControl, BaseDataList and Repeater. Any other component gives null.
        /// </summary>
        internal static string GetControlDataSourceID(IComponent component) {
            DataBoundControl dataBoundControl = component as DataBoundControl;
            if (dataBoundControl != null) {
                return dataBoundControl.DataSourceID;
            }
            BaseDataList baseDataListControl = component as BaseDataList;
            if (baseDataListControl != null) {
                return baseDataListControl.DataSourceID;
            }
            Repeater repeaterControl = component as Repeater;
            if (repeaterControl != null) {
                return repeaterControl.DataSourceID;
            }
            return null;
        }

        /// <summary>
        /// Accepts the same three families as GetControlDataSourceID, subclasses included, so the
        /// two methods agree on what can be bound.
        /// </summary>
        internal static bool IsDataBoundControl(IComponent component) {
            if (component == null) {
                return false;
            }
            Type componentType = component.GetType();
            if (typeof(DataBoundControl).IsAssignableFrom(componentType) ||
                typeof(BaseDataList).IsAssignableFrom(componentType) ||
                typeof(Repeater).IsAssignableFrom(componentType)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two nulls count as equal and a single null as unequal. Otherwise the lengths must match
        /// and the elements must match position by position under ordinal, case-sensitive
        /// comparison. { "a", "B" } against { "a", "b" } gives false, and two empty arrays give
        /// true.
        /// </summary>
        internal static bool CompareStringArrays(string[] arr1, string[] arr2) {
            if (arr1 != null || arr2 != null) {
                if (arr1 == null || arr2 == null) {
                    return false;
                }
                if (arr1.Length != arr2.Length) {
                    return false;
                }
                for (int i = 0; i < arr1.Length; i++) {
                    if (!String.Equals(arr1[i], arr2[i], StringComparison.Ordinal)) {
                        return false;
                    }
                }
            }
            return true;
        }

    }

}
