/*
 * Builds the grid's internal DataTable and, when column auto-generation is on, the matching grid
 * columns from an enumerable data source, with entity rows given special handling. Each
 * CreateColumn overload first asks ShouldCreateDataColumn, then adds a GridDataColumn to Table,
 * optionally creates a typed grid column through CreateColumnInternal, passes the data type to
 * existing grid columns bound to the same field, and registers a GridPropertyDescriptor. Types are
 * normalized by GetUnderlyingType, and association properties take the type of their display
 * member. When values are read, an association with a display member yields that member's value,
 * and for EntityDataRow queries FillColumnList builds "source as alias" select strings so key and
 * display members are projected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    internal class GridDataTableFromEnumerable : SelleZo.Rad.Web.UI.GridDataTableFromEnumerable
    {
        public GridDataTableFromEnumerable(GridTableView owner, IEnumerable rawEnumerable, bool generateColumns, 
          bool generateDataTable, GridColumnCollection existingColumns, string[] additionalFields, bool retrieveAllFields,
          bool enableSplitHeaderText)
            : base(owner, rawEnumerable, generateColumns, generateDataTable, existingColumns, additionalFields, retrieveAllFields, enableSplitHeaderText) { }

        protected override void CreateColumn(DataColumn fromColumn)
        {
            if (ShouldCreateDataColumn(fromColumn.DataType, fromColumn.ColumnName))
            {
                var column = new GridDataColumn();
                column.ColumnName = fromColumn.ColumnName;
                column.DataType = fromColumn.DataType;
                column.ReadOnly = fromColumn.ReadOnly;
                column.Expression = fromColumn.Expression;

                this.Table.Columns.Add(column);

                if (autoGenerateGridColumns)
                {
                    this.CreateColumnInternal(fromColumn.Caption, fromColumn.ColumnName, null, fromColumn.ReadOnly,
                      column);
                }

                PrepareExistingColumn(fromColumn.ColumnName, fromColumn.DataType);

                Properties.Add(new GridPropertyDescriptor(fromColumn.ColumnName, fromColumn.ReadOnly, fromColumn.DataType));
            }
        }

        /// <summary>
        /// Used for sequences of plain values: the whole element becomes one primitive column named
        /// "Item", e.g. a List&lt;int?&gt; gives an Item column of type Int32.
        /// </summary>
        protected override void CreateColumn(Type type)
        {
            if (ShouldCreateDataColumn(type, "Item"))
            {
                var column = new GridDataColumn();
                column.ColumnName = "Item";
                
                column.DataType = GetUnderlyingType(type);
                column.IsPrimitive = true;

                Table.Columns.Add(column);

                if (autoGenerateGridColumns)
                {
                    // A null read-only flag leaves the generated column's ReadOnly at its own
                    // default.
                    CreateColumnInternal("Item", "Item", null, null,
                        column);
                }

                PrepareExistingColumn("Item", column.DataType);

                Properties.Add(new GridPropertyDescriptor("Item", column.ReadOnly, column.DataType));
            }
        }

        protected override void CreateColumn(PropertyDescriptor descriptor)
        {
            // The descriptor's own name serves as the field name.
            CreateColumn(descriptor, descriptor.Name);
        }

        /// <summary>
        /// Gets the underlying type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>Type.</returns>
        private static Type GetUnderlyingType(Type type)
        {
            // Any generic value type with exactly one type argument is unwrapped, e.g.
            // Nullable<DateTime> gives DateTime; a plain enum becomes string, and a nullable enum
            // returns the enum type because the first branch does not recurse.
            if (type.IsGenericType && type.IsValueType &&
                    type.GetGenericArguments().Length == 1)
            {
                return type.GetGenericArguments()[0];
            }
            else if (type.IsEnum)
            {
                return typeof(string);
            }
            else
            {
                return type;
            }
        }

        protected void CreateColumn(PropertyDescriptor descriptor, string fieldName)
        {
            if (ShouldCreateDataColumn(descriptor, fieldName))
            {
                var column = new GridDataColumn();
                column.ColumnName = fieldName;
                column.ReadOnly = descriptor.IsReadOnly;
                                
                // Entity-row properties take their type from the entity model instead of
                // PropertyType: an association uses its display member's CLR type, or string when
                // it has no display member, and any other entity property uses its ClrType.
                if (typeof(IDataRow).IsAssignableFrom(descriptor.PropertyType))
                {
                    EntityPropertyDescriptor epd = (EntityPropertyDescriptor)descriptor;
                    if (epd.EntityProperty.IsAssociation)
                    {
                        if (epd.EntityProperty.Association.DisplayMember != null)
                        {
                            column.DataType = GetUnderlyingType(epd.EntityProperty.Association.DisplayMember.ClrType);
                        }
                        else
                        {
                            column.DataType = typeof(string);
                        }
                    }
                    else
                    {
                        column.DataType = GetUnderlyingType(epd.EntityProperty.ClrType);
                    }
                }
                else
                {
                    column.DataType = GetUnderlyingType(descriptor.PropertyType);
                }
                
                this.Table.Columns.Add(column);

                if (autoGenerateGridColumns)
                {
                    this.CreateColumnInternal(fieldName, fieldName, descriptor, descriptor.IsReadOnly,
                      column);
                }

                PrepareExistingColumn(fieldName, column.DataType);

                // This descriptor wraps the original property descriptor, unlike the other
                // overloads which pass name, read-only flag and type.
                Properties.Add(new GridPropertyDescriptor(fieldName, descriptor));
            }
        }

        protected bool ShouldCreateDataColumn(PropertyDescriptor descriptor, string dataFieldName)
        {
            var property = descriptor as EntityPropertyDescriptor;
            if (property != null)
            {
                if (property.EntityProperty.DependsOn != null)
                {
                    return false;
                }
                else
                {
                    return RetrieveAllFields || this.autoGenerateGridColumns || this.ExistingColumns.FindByDataFieldSafe(dataFieldName) != null
                      || FindFieldByName(this.AdditionalFields, dataFieldName);
                }
            }

            // Non-entity descriptors fall back to the type-based check using the property type.
            return this.ShouldCreateDataColumn(descriptor.PropertyType, dataFieldName);
        }

        private static bool FindFieldByName(System.Collections.ArrayList list, string fieldName)
        {
            foreach(object current in list)
            {
                // Comparison ignores case, so "orderid" matches "OrderId"; every list entry is
                // cast to string.
                if(string.Compare((string)current, fieldName, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void PrepareExistingColumn(string dataField, Type dataType)
        {
            // Without existing grid columns there is nothing to give a type to.
            if (ExistingColumns == null)
            {
                return;
            }
            GridColumnCollection existingColumns = ExistingColumns;
            foreach (GridColumn current in existingColumns.FindAllByDataField(dataField))
            {
                // Only columns with no explicitly set type are changed, and entity row types are
                // never assigned; a cloned column also passes the type to its original when that
                // one has none set either.
                if (!current.DataTypeIsSet && !typeof(IDataRow).IsAssignableFrom(dataType))
                {
                    current.DataType = dataType;
                    if (current.IsClone && !current.OriginalColumn.DataTypeIsSet)
                    {
                        current.OriginalColumn.DataType = current.DataType;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the grid column class from the data column's type, checked in this order:
        /// DateTime gives a date-time column, numeric types a numeric column, Boolean a check box,
        /// an association a drop-down (reference) or attachment column, and anything else a bound
        /// column; an association of any other kind adds no grid column. Each new column starts
        /// tracking view state before its properties are set, so those settings are saved in view
        /// state.
        /// </summary>
        private void CreateColumnInternal(string headerText, string fieldName, PropertyDescriptor descriptor, bool? isReadOnly, GridDataColumn column)
        {
            if ((column as GridDataColumn).DataType == typeof(DateTime))
            {
                var gridColumn = new GridDateTimeColumn();
                ((IStateManager)gridColumn).TrackViewState();
                gridColumn.HeaderText = headerText;
                gridColumn.DataField = fieldName;
                gridColumn.SortExpression = fieldName;
                if (isReadOnly != null)
                {
                    gridColumn.ReadOnly = isReadOnly.Value;
                }
                gridColumn.DataType = (column as GridDataColumn).DataType;
                List.Add(gridColumn);
            }
            else if (TypeUtil.IsNumericType((column as GridDataColumn).DataType))
            {
                var gridColumn = new GridNumericColumn();
                ((IStateManager)gridColumn).TrackViewState();
                gridColumn.HeaderText = headerText;
                gridColumn.DataField = fieldName;
                gridColumn.SortExpression = fieldName;
                if (isReadOnly != null)
                {
                    gridColumn.ReadOnly = isReadOnly.Value;
                }
                gridColumn.DataType = (column as GridDataColumn).DataType;
                List.Add(gridColumn);
            }
            else if ((column as GridDataColumn).DataType == typeof(Boolean))
            {
                var gridColumn = new GridCheckBoxColumn();
                ((IStateManager)gridColumn).TrackViewState();
                gridColumn.HeaderText = headerText;
                gridColumn.DataField = fieldName;
                gridColumn.SortExpression = fieldName;
                if (isReadOnly != null)
                {
                    gridColumn.ReadOnly = isReadOnly.Value;
                }
                gridColumn.DataType = (column as GridDataColumn).DataType;
                List.Add(gridColumn);
            }
            else
            {
                EntityPropertyDescriptor epd = descriptor as EntityPropertyDescriptor;
                EntityProperty property = null;
                if (epd != null)
                {
                    property = epd.EntityProperty;
                }
                if (property != null && property.IsAssociation)
                {
                    property = (descriptor as EntityPropertyDescriptor).EntityProperty;
                    if (property.TypeKind == EntityTypeKind.Reference)
                    {
                        EntityProperty member = property.Association.RelatedDisplayMember;
                        System.Collections.ObjectModel.ReadOnlyCollection<EntityProperty> members = property.Association.RelatedKeyMembers;
                        string keyListValueField = null;
                        string keyListTextField = null;

                        // The drop-down's type is the display member's CLR type, or string when
                        // there is none, matching the type chosen for the data column.
                        Type dataType = property.Association.DisplayMember != null
                                          ? property.Association.DisplayMember.ClrType
                                          : typeof(string);

                        // Several key members are joined with commas, e.g. keys OrderId and LineNo
                        // give ListValueField "OrderId,LineNo"; with no keys or no display member
                        // the list fields stay null.
                        if (members != null && members.Count > 0)
                        {
                            keyListValueField = string.Join(",", members.Select(keyMember => keyMember.Name).ToArray());
                        }
                        if (member != null)
                        {
                            keyListTextField = member.Name;
                        }

                        var gridColumn = new GridDropDownColumn();
                        ((IStateManager)gridColumn).TrackViewState();
                        gridColumn.DataField = fieldName;
                        gridColumn.HeaderText = fieldName;
                        gridColumn.SortExpression = fieldName;
                        gridColumn.ReadOnly = isReadOnly ?? false;
                        // Items are loaded on demand, twenty per request, with a box offering more
                        // results.
                        gridColumn.AllowAutomaticLoadOnDemand = true;
                        gridColumn.ListValueField = keyListValueField;
                        gridColumn.ListTextField = keyListTextField;
                        gridColumn.ItemsPerRequest = 20;
                        gridColumn.ShowMoreResultsBox = true;
                      
                        gridColumn.DataType = dataType;
                        List.Add(gridColumn);
                    }
                    else if (property.TypeKind == EntityTypeKind.Attachment)
                    {
                        var gridColumn = new GridAttachmentColumn();
                        ((IStateManager)gridColumn).TrackViewState();
                        gridColumn.AttachmentDataField = fieldName;
                        gridColumn.DataTextField = fieldName;
                        gridColumn.HeaderText = fieldName;
                        gridColumn.SortExpression = fieldName;
                        gridColumn.ReadOnly = isReadOnly ?? false;

                        List.Add(gridColumn);
                    }
                }
                else
                {
                    var gridColumn = new GridBoundColumn();
                    ((IStateManager)gridColumn).TrackViewState();
                    gridColumn.HeaderText = headerText;
                    gridColumn.DataField = fieldName;
                    gridColumn.SortExpression = fieldName;
                    if (isReadOnly != null)
                    {
                        gridColumn.ReadOnly = isReadOnly.Value;
                    }
                    gridColumn.DataType = (column as GridDataColumn).DataType;
                    List.Add(gridColumn);
                }
            }
        }

        protected override GridLinqGroupingHelper CreateLinqGroupingHelper(GridTableView tableView)
        {
            return new GridLinqGroupingHelper(tableView);
        }

        protected override object EvaluateProperty(ICustomTypeDescriptor descriptor, string columnName)
        {
            object val = null;
            // Entity rows are read by name through their indexer instead of the base evaluation.
            IDataRow dataRow = descriptor as IDataRow;
            if (dataRow != null)
            {
                PropertyDescriptorCollection pdc = dataRow.GetProperties();
                // For entity rows, associations show their display member value when one exists.
                // This assumes every column name maps to an EntityPropertyDescriptor.
                EntityPropertyDescriptor epd = pdc.Find(columnName, true) as EntityPropertyDescriptor;
                if (epd.EntityProperty.IsAssociation && epd.EntityProperty.Association.DisplayMember != null)
                {
                    val = dataRow[epd.EntityProperty.Association.DisplayMember.Name];
                }
                else
                {
                    val = dataRow[columnName];
                }
            }
            else
            {
                val = base.EvaluateProperty(descriptor, columnName);
            }

            return val;
        }

        protected override bool IsDynamicClass(Type type)
        {
            // Also treats the expression compiler's DynamicType, matched by full name, as a
            // dynamic class.
            return base.IsDynamicClass(type) || type.FullName == "SelleZo.Sequence.Expressions.Compilation.DynamicType";
        }

        protected override void FillColumnList(DataTable table, IQueryable queryable, List<string> columnsList,
          IEnumerable originalEnumerable)
        {
            // Only EntityDataRow queries are handled here; the first row supplies the property
            // descriptors, and when there is no row the base builds the list.
            if (queryable.ElementType == typeof(EntityDataRow))
            {
                IEnumerator enumerator = queryable.GetEnumerator();
                IDataRow dataRow = null;
                if (enumerator.MoveNext())
                {
                    dataRow = (IDataRow)enumerator.Current;
                    originalEnumerable.GetEnumerator().Reset();
                }
                if (dataRow == null)
                {
                    base.FillColumnList(table, queryable, columnsList, originalEnumerable);
                }
                else
                {
                    PropertyDescriptorCollection pdc = dataRow.GetProperties();
                    foreach (DataColumn column in table.Columns)
                    {
                        string fieldSelectStatement = null;
                        EntityPropertyDescriptor epd = pdc.Find(column.ColumnName, true) as EntityPropertyDescriptor;
                        // For an association, a Customer property keyed by CustomerId with display
                        // member Name adds "CustomerId as Customer" and then "Name as Name";
                        // without a display member the last key's "CustomerId as CustomerId" is
                        // added instead, and with more keys each key before the last adds its own
                        // "key as key".
                        if (epd.EntityProperty.IsAssociation)
                        {
                            EntityProperty property = epd.EntityProperty;
                            for (int i = 0; i < property.Association.KeyMembers.Count; i++)
                            {
                                string keyMemberName = property.Association.KeyMembers[i].Name;
                                if (i == 0)
                                {
                                    fieldSelectStatement = String.Format("{0} as {1}", keyMemberName, property.Name);
                                    columnsList.Add(fieldSelectStatement);
                                }
                                fieldSelectStatement = String.Format("{0} as {0}", keyMemberName);
                                if (i != property.Association.KeyMembers.Count - 1) columnsList.Add(fieldSelectStatement);
                            }
                            if (property.Association.DisplayMember != null)
                            {
                                string displayMember = property.Association.DisplayMember.Name;

                                fieldSelectStatement = String.Format("{0} as {0}", displayMember);
                            }
                        }
                        else
                        {
                            // Other columns select the TransformDataFieldName result for the
                            // element type under the column's own name as alias.
                            fieldSelectStatement = String.Format("{0} as {1}", TransformDataFieldName(column.ColumnName, queryable.ElementType), column.ColumnName);
                        }

                        columnsList.Add(fieldSelectStatement);
                    }
                }
            }
            else
            {
                base.FillColumnList(table, queryable, columnsList, originalEnumerable);
            }
        }
    }
}
