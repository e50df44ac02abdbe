/*
 * Builds a column collection from an XML definition. GetColumns finds the first Columns element,
 * maps each child element's name, ignoring case, to a column type, and creates the column by
 * reflection in CreateColumn. CreateColumn copies each XML attribute onto the property of the same
 * name, converting the value by type. Variable column elements expand into one column per global
 * or workflow variable, and elements that depend on a workflow need a WorkflowSpace among the
 * extra arguments. The result is sorted by Order before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using SelleZo.Sequence.Flowtime.Services.Localization;
using System.Reflection;
using SelleZo.Sequence.Collections.Specialized;
using SelleZo.Sequence.Flowtime.Services.Template;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    internal class ViewColumnsBuilder
    {
        private const string BoundViewColumnName = "databoundcolumn";
        private const string CalculatedViewColumnName = "calculatedcolumn";
        private const string MenuViewColumnName = "menucolumn";
        private const string CustomViewColumnName = "customcolumn";
        private const string IconViewColumnName = "iconcolumn";
        private const string GlobalVariablesViewColumnName = "globalvariablescolumns";
        private const string DisplayFieldViewColumnName = "displayfield";
        private const string WorkflowVariablesViewColumnName = "workflowvariablescolumns";

        /// <summary>
        /// Matches an entire attribute value of the form Resx(key) and captures the key, so
        /// "Resx(StatusCaption)" captures "StatusCaption".
        /// </summary>
        private const string ResourcesRegex = @"^Resx\((.*)\)$";

        internal static ViewColumnsCollection GetColumns(XDocument document)
        {
            // Passes a null argument array, so workflow variable and display field elements
            // produce no columns.
            return GetColumns(document, null);
        }

        internal static ViewColumnsCollection GetColumns(XDocument document, params object[] args)
        {
            List<ViewColumn> columnList = new List<ViewColumn>();
            // Descendants searches the whole document, so Columns may sit at any depth; only the
            // first one found is read.
            XElement columnsElement = document.Descendants("Columns").FirstOrDefault();
            if (columnsElement != null)
            {
                foreach (XElement child in columnsElement.Elements())
                {
                    // Lowercasing makes element names match regardless of case, so
                    // <DataBoundColumn> and <databoundcolumn> both match; unknown names are
                    // skipped without error.
                    string name = child.Name.ToString().ToLower();
                    switch (name)
                    {
                        case BoundViewColumnName:
                            columnList.Add(CreateColumn<DataBoundViewColumn>(child));
                            break;
                        case CalculatedViewColumnName:
                            columnList.Add(CreateColumn<CalculatedViewColumn>(child));
                            break;
                        case MenuViewColumnName:
                            columnList.Add(CreateColumn<MenuViewColumn>(child));
                            break;
                        case CustomViewColumnName:
                            columnList.Add(CreateColumn<CustomViewColumn>(child));
                            break;
                        case IconViewColumnName:
                            columnList.Add(CreateColumn<IconViewColumn>(child));
                            break;
                        case GlobalVariablesViewColumnName:
                            columnList.AddRange(GetGlobalVariablesColumns(child));
                            break;
                        case WorkflowVariablesViewColumnName:
                            // Without a WorkflowSpace among the arguments, this element adds no
                            // columns.
                            if (args != null && args.Count() > 0)
                            {
                                // The first argument that is a WorkflowSpace is used; any others
                                // are ignored.
                                WorkflowSpace workflowSpace = args.FirstOrDefault(a => a is WorkflowSpace) as WorkflowSpace;
                                if (workflowSpace != null)
                                {
                                    columnList.AddRange(GetWorkflowVariablesColumns(child, workflowSpace));
                                }
                            }
                            break;
                        case DisplayFieldViewColumnName:
                            if (args != null && args.Count() > 0)
                            {
                                WorkflowSpace workflowSpace = args.FirstOrDefault(a => a is WorkflowSpace) as WorkflowSpace;
                                // Adds a column only when the active workflow has a display field.
                                if (workflowSpace != null && workflowSpace.ActiveWorkflow.DisplayField != null)
                                {
                                    columnList.Add(GetDisplayFieldColumns(workflowSpace.ActiveWorkflow));
                                }
                            }
                            break;
                    }
                }
            }


            ViewColumnsCollection newColumns = new ViewColumnsCollection();

            // OrderBy is a stable sort, so columns with equal Order, including the Int32.MaxValue
            // default, keep their document order.
            columnList = columnList.OrderBy(c => c.Order).ToList();

            newColumns.AddRange(columnList);

            return newColumns;
        }

        private static IEnumerable<ViewColumn> GetGlobalVariablesColumns(XElement globalVariableElement)
        {
            // The variables are fetched when this method is called; GetVariablesColumns then
            // produces the columns lazily, and AddRange consumes them.
            var variables = VariablesUtil.GetGlobalVariables();
            return GetVariablesColumns(globalVariableElement, variables);
        }

        private static IEnumerable<ViewColumn> GetWorkflowVariablesColumns(XElement wfVariableElement, WorkflowSpace workflowSpace)
        {
            IEnumerable<WorkflowVariable> variables = VariablesUtil.GetWorkflowVariables(workflowSpace.Id);
            return GetVariablesColumns(wfVariableElement, variables);
        }

        /// <summary>
        /// Yields one column per variable, in variable order. A VariableDataBoundViewColumn
        /// template under ColumnTemplates whose DataField matches the variable name, ignoring case,
        /// supplies the settings. Otherwise a plain column is made from the variable's name, type
        /// and alias.
        /// </summary>
        private static IEnumerable<ViewColumn> GetVariablesColumns(XElement element, IEnumerable<WorkflowVariable> variables)
        {
            List<XElement> columns = new List<XElement>();
            // Without a ColumnTemplates element the template list stays empty and every variable
            // gets a default column.
            if (element.Element("ColumnTemplates") != null)
            {
                columns = element.Element("ColumnTemplates").Elements("VariableDataBoundViewColumn").ToList();
            }

            foreach (var variable in variables)
            {
                string variableName = variable.Name;

                VariableDataBoundViewColumn column = null;
                // When several templates share a DataField, the first match wins.
                XElement variableColumnTemplate = columns.FirstOrDefault(c => c.Attribute("DataField").Value.Equals(variableName, StringComparison.OrdinalIgnoreCase));
                if (variableColumnTemplate != null)
                {
                    // The template attributes are applied first; the actual variable type then
                    // replaces any Type the template gave.
                    column = CreateColumn<VariableDataBoundViewColumn>(variableColumnTemplate);
                    // override datatype based on the actual variable type.
                    column.DataType = variable.Type;

                    if (String.IsNullOrEmpty(column.Caption))
                        column.Caption = variable.Alias;

                    // The name falls back to the variable name when the template gave none.
                    if (String.IsNullOrEmpty(column.Name))
                        column.Name = variable.Name;
                }

                if (column == null)
                {
                    column = new VariableDataBoundViewColumn(variable.Name, variable.Type, variable.Alias);
                }

                yield return column;
            }
        }

        private static ViewColumn GetDisplayFieldColumns(Workflow workflow)
        {
            if (workflow.DisplayField != null)
            {
                // The column binds to the field "DisplayField" and takes its caption from the name
                // of the workflow's display field.
                return new DataBoundViewColumn("DisplayField", typeof(string)) { Caption = workflow.DisplayField.Name };
            }
            return null;
        }

        /// <summary>
        /// Creates a column of T, or of a subtype named in TypeColumn, then copies the XML
        /// attributes onto its properties. Properties are looked up on T, not on the subtype, by
        /// exact case-sensitive name; attributes with no matching property are ignored.
        /// </summary>
        private static T CreateColumn<T>(XElement element) where T : ViewColumn, new()
        {
            Type columnType = typeof(T);
            XAttribute typeColumn = element.Attribute("TypeColumn");
            T column = null;
            if (typeColumn != null && !String.IsNullOrEmpty(typeColumn.Value))
            {
                // The subtype is used only when its name resolves and it is assignable to T;
                // otherwise T itself is created.
                Type explicitType = Type.GetType(typeColumn.Value);
                if (explicitType != null && columnType.IsAssignableFrom(explicitType))
                {
                    column = (T)Activator.CreateInstance(explicitType);
                }
            }

            if (column == null)
            {
                column = (T)Activator.CreateInstance(columnType);
            }

            foreach (var attribute in element.Attributes())
            {
                var property = columnType.GetProperty(attribute.Name.LocalName);
                if (property != null)
                {
                    // Values are converted in this order: Type properties resolve a type name,
                    // enums parse by name, Unit parses strings such as "40px", Resx(key) values
                    // are localized, and anything else goes through Convert.ChangeType.
                    if (property.PropertyType == typeof(Type))
                    {
                        property.SetValue(column, GetType(attribute.Value), null);
                    }
                    else if (property.PropertyType.IsEnum)
                    {
                        property.SetValue(column, Enum.Parse(property.PropertyType, attribute.Value), null);
                    }
                    else if (property.PropertyType == typeof(Unit))
                    {
                        property.SetValue(column, Unit.Parse(attribute.Value), null);
                    }
                    else if (Regex.IsMatch(attribute.Value, ResourcesRegex))
                    {
                        // Strips the wrapper, so "Resx(Title)" becomes "Title", then converts the
                        // localized string to the property type.
                        string item = Regex.Replace(attribute.Value, ResourcesRegex, "$1", RegexOptions.IgnoreCase);
                        property.SetValue(column, Convert.ChangeType(LocalizationProvider.GetString(item), property.PropertyType), null);
                    }
                    else
                    {
                        // For example, Visible="false" becomes false and Order="2" becomes 2.
                        property.SetValue(column, Convert.ChangeType(attribute.Value, property.PropertyType), null);
                    }
                }
            }

            return column;
        }

        private static Type GetType(string name)
        {
            // A null or empty name yields null without calling Type.GetType.
            if (!String.IsNullOrEmpty(name))
            {
                return Type.GetType(name);
            }
            return null;
        }
    }
}
