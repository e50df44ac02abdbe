/*
 * Supplies the Query Name drop-down for the entity data source property grid and smart tag.
 * GetStandardValues lists the model's default-container queries, sorted, and then the queries of
 * each aliased EntityImport container with a "ref:alias/" prefix. It caps the list at 20 entries
 * and appends navigation entries. ConvertTo removes the "ref:" prefix for display but keeps it in
 * the ListItem value. The model comes from the component's EntityDataSourceDesignerBase, so the
 * context instance must be a sited data source component or an EntityDataSourceActionList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.Utility;
using System.ComponentModel.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Web.UI.Design
{
    sealed class EntityDataSourceQueryConverter : TypeConverter
    {
        /// <summary>
        /// This caps the list built from model and imported queries before the current query, the
        /// blank entry and the fixed entries are added.
        /// </summary>
        static readonly int maxNumberOfQueriesInList = 20;

        public EntityDataSourceQueryConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(ListItem);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null converts to an empty string, meaning no query selected.
            if (value == null)
            {
                return string.Empty;
            }

            Type type = value.GetType();
            if (type == typeof(ListItem))
            {
                // A ListItem converts to its Value, which keeps any "ref:" prefix, so an imported
                // query round-trips to the full reference.
                return ((ListItem)value).Value;
            }

            if (type == typeof(string))
            {
                return (string)value;
            }

            throw GetConvertFromException(value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string query = value as string;
            if (query != null && query.StartsWith("ref:"))
            {
                // Four is the length of "ref:". For example, "ref:Sales/GetOrders" becomes
                // "Sales/GetOrders" for display.
                query = query.Substring(4);
            }

            if (destinationType == typeof(ListItem))
            {
                if (string.IsNullOrEmpty(query))
                {
                    // An empty or null name shows as "(None)" with an empty value.
                    return new ListItem("(None)", string.Empty);
                }
                
                // The value is the unstripped input. So "ref:Sales/GetOrders" gives text
                // "Sales/GetOrders" and value "ref:Sales/GetOrders", while the literal "(None)"
                // maps back to an empty value.
                string finalValue = value as string;
                if (query == "(None)")
                {
                    finalValue = string.Empty;
                }
                return new ListItem(query, finalValue);
            }

            if (destinationType == typeof(string))
            {
                // For strings the prefix-stripped name is returned, so the grid shows imported
                // queries without "ref:".
                return query;
            }

            throw GetConvertFromException(value);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(ListItem);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Non-exclusive, so the grid accepts a typed name that is not in the list, such as a
            // query dropped by the 20-entry cap.
            return false;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // With no resolvable model the method returns null. GetStandardValuesSupported makes
            // the same check, so the grid does not offer a drop-down in that case.
            EntityModel model = GetEntityModel(context);
            if (model != null)
            {
                ReadOnlyCollection<EntityQuery> modelQueries = model.DefaultContainer.Queries;
                List<string> first = new List<string>();
                List<string> second = new List<string>();
                List<string> importedQueries = RetrieveImportedQueries(model, context);
                string currentQueryName = string.Empty;
                IEntityDataSource dataSource = (GetComponent(context) as IEntityDataSource);

                // Only local names are used; imported queries come from RetrieveImportedQueries,
                // already sorted and prefixed.
                for (int i = 0; i < modelQueries.Count; i++)
                    first.Add(modelQueries[i].Name.LocalName);
              
                first.Sort(StringComparer.OrdinalIgnoreCase);

                // Add current Query name even if it is in higher index and will not be selected
                if (dataSource != null && !string.IsNullOrEmpty(dataSource.QueryName))
                    currentQueryName = dataSource.QueryName;
                
                // Combine lists
                first.AddRange(importedQueries);

                // Truncate query list if it is too long
                if (first.Count > maxNumberOfQueriesInList)
                {
                    // Entries past the 20th are dropped, including imported ones. With 25 names
                    // and the current query "Zeta" at position 24, first keeps 20 and second
                    // becomes "Zeta", "<More Queries...>", "<New Query...>", so 23 entries are
                    // returned.
                    first.RemoveRange(maxNumberOfQueriesInList, (first.Count - maxNumberOfQueriesInList));
                    
                    // The current query is re-added after the cut only if it fell off; the
                    // comparison ignores case.
                    if (!string.IsNullOrEmpty(currentQueryName) && !first.Contains(currentQueryName, StringComparer.OrdinalIgnoreCase))
                        second.Add(currentQueryName);

                    second.Add("<More Queries...>");
                }

                // When no query is selected, a blank first entry lets the user clear the
                // selection. This happens after truncation, so the list may then exceed 20 model
                // entries plus extras.
                if (string.IsNullOrEmpty(currentQueryName))
                    first.Insert(0, string.Empty);

                // Add fixed values
                second.Add("<New Query...>");

                // The fixed entries always come after the query names; "<New Query...>" is always
                // last.
                first.AddRange(second);
                return new TypeConverter.StandardValuesCollection(first);
            }
            return null;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return GetEntityModel(context) != null;
        }

        private bool IsInBasicMode(ITypeDescriptorContext context)
        {
            IComponent component = GetComponent(context);
            if (component != null)
            {
                ISite site = component.Site;
                if (site != null)
                {
                    IFormDesignerOptionService service = (IFormDesignerOptionService)site.GetService(typeof(IFormDesignerOptionService));
                    if (service != null)
                        return service.Options.AutoManageDataSource;
                }
            }
            return false;
        }

        private EntityModel GetEntityModel(ITypeDescriptorContext context)
        {
            IComponent component = GetComponent(context);
            if (component != null)
            {
                ISite site = component.Site;
                if (site != null)
                {
                    // The site's designer host must return an EntityDataSourceDesignerBase for
                    // this component, since the result is cast without a check.
                    return ((EntityDataSourceDesignerBase)((IDesignerHost)site.GetService(typeof(IDesignerHost))).GetDesigner(component)).GetEntityModel();
                }
            }
            return null;
        }

        private IComponent GetComponent(ITypeDescriptorContext context)
        {
            IComponent component = null;
            if (context != null)
            {
                // The grid passes the component itself as the instance, but the smart tag passes
                // the action list. Both lead to the same component here.
                component = (context.Instance as IComponent);
                if (component == null)
                {
                    EntityDataSourceActionList actionList = (context.Instance as EntityDataSourceActionList);
                    if (actionList != null)
                    {
                        component = actionList.Component;
                    }
                }
            }
            return component;
        }

        List<string> RetrieveImportedQueries(EntityModel model, ITypeDescriptorContext context)
        {
            List<string> foundQueries = new List<string>();

            // Inherited attributes are included. Only imports with a non-empty Alias are read,
            // because the alias builds the "ref:" container name.
            var entityImports = AttributeUtil.GetCustomAttributes<EntityImportAttribute>(model.ContextType, true);
            foreach (EntityImportAttribute entityImport in entityImports)
            {
                if (!string.IsNullOrEmpty(entityImport.Alias))
                {
                    string namespaceToUse = "ref:" + entityImport.Alias;

                    try
                    {
                        // A container that fails to load is reported to the debug service when
                        // available and skipped; the other imports are still read.
                        EntityContainer container = model.GetContainer(namespaceToUse);
                        if (container != null)
                        {
                            foreach (EntityQuery query in container.Queries)
                            {
                                // Entries look like "ref:Sales/GetOrders", and ConvertTo strips
                                // the prefix again for display.
                                foundQueries.Add(namespaceToUse + "/" + query.Name.LocalName);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        IComponent component = GetComponent(context);
                        if (component != null)
                        {
                            ISite site = component.Site;
                            if (site != null)
                            {
                                IComponentDesignerDebugService debuggService = (IComponentDesignerDebugService)site.GetService(typeof(IComponentDesignerDebugService));
                                if (debuggService != null)
                                    debuggService.Fail(string.Format("An exception was thrown when calling '{0}'. The exception message is:\n\n{1}", $"{nameof(EntityDataSourceQueryConverter)}.{nameof(RetrieveImportedQueries)}", ex.Message));
                            }
                        }
                    }
                }
            }

            // Sorted on its own so imported queries stay together after the local queries once the
            // two lists are joined.
            foundQueries.Sort(StringComparer.OrdinalIgnoreCase);
            
            return foundQueries;
        }
    }
}
