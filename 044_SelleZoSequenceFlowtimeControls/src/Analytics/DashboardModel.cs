/*
 * Defines the serializable object model of a dashboard: data columns, filters made of conditions
 * and nested filters, KPIs with value ranges, and references that point to columns, filters or
 * KPIs by Guid. Every property is kept through the element base's Get and Set under its own name,
 * and child collections come from GetOrCreate, so an element's state lives in that store rather
 * than in fields. Referable elements get a new Guid in their constructor, and a reference finds
 * its target only by searching the dashboard it sits under.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Analytics
{
	/// <summary>A column of a dashboard's data view: a field of its query or an expression over them.</summary>
	[Serializable]
	public class DataColumn : DashboardElement
	{
		public DataColumn()
		{
			// A new column gets a fresh Guid, which a DataColumnReference's ToId must match to
			// find it. Changing Id later leaves references to the old value unresolved.
			Id = Guid.NewGuid();
		}

		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		public string Caption
		{
			get { return Get<string>("Caption"); }
			set { Set("Caption", value); }
		}

		/// <summary>The field of the data the column reads; its name when none is given.</summary>
		public string DataField
		{
			// Only null falls back to Name; an empty stored DataField stays empty. A column named
			// Total with no DataField reads the field Total.
			get { return Get<string>("DataField") ?? Name; }
			set { Set("DataField", value); }
		}

		public SqExpression Expression
		{
			get { return Get<SqExpression>("Expression"); }
			set { Set("Expression", value); }
		}

		public bool Visible
		{
			get { return Get<bool>("Visible"); }
			set { Set("Visible", value); }
		}

		public DbType Type
		{
			// Get receives DbType.String here as well as the key, which the other getters do not
			// pass.
			get { return Get<DbType>("Type", DbType.String); }
			set { Set("Type", value); }
		}

		public bool IsNullable
		{
			get { return Get<bool>("IsNullable"); }
			set { Set("IsNullable", value); }
		}

		/// <summary>True for the number types, which can be summed and averaged.</summary>
		public bool IsNumeric
		{
			get
			{
				// Decided from Type alone. The integer, floating-point and decimal kinds,
				// including Currency and VarNumeric, are numeric. Boolean, date, Guid and string
				// kinds fall to default and are not.
				switch (Type)
				{
					case DbType.Byte:
					case DbType.SByte:
					case DbType.Int16:
					case DbType.Int32:
					case DbType.Int64:
					case DbType.UInt16:
					case DbType.UInt32:
					case DbType.UInt64:
					case DbType.Single:
					case DbType.Double:
					case DbType.Decimal:
					case DbType.Currency:
					case DbType.VarNumeric:
						return true;
					default:
						return false;
				}
			}
		}
	}

	/// <summary>A reference from an element of a dashboard to an element of it by id.</summary>
	[Serializable]
	public abstract class DashboardElementReference : DashboardElement
	{
		protected DashboardElementReference(Guid toId)
		{
			// The target id is set only here, and the setter is private, so a reference keeps its
			// target for life.
			ToId = toId;
		}

		public Guid ToId
		{
			get { return Get<Guid>("ToId"); }
			private set { Set("ToId", value); }
		}
	}

	/// <summary>A reference to a column of the dashboard's data view.</summary>
	[Serializable]
	public class DataColumnReference : DashboardElementReference
	{
		public DataColumnReference(Guid toId)
			: base(toId)
		{
		}

		/// <summary>
		/// The text is parsed by the Guid constructor, which throws FormatException for text that
		/// is not a Guid.
		/// </summary>
		public DataColumnReference(string toId)
			: base(new Guid(toId))
		{
		}

		/// <summary>The column referred to, looked up in the data view of the dashboard the reference is under.</summary>
		public DataColumn DataColumn
		{
			get
			{
				Dashboard dashboard = Dashboard;
				// Null when the reference is not under a dashboard or no column has the id.
				// SingleOrDefault throws if two columns share the id.
				return dashboard == null ? null : dashboard.DataView.Columns.SingleOrDefault(c => c.Id == ToId);
			}
		}
	}

	/// <summary>A reference to a filter of the dashboard.</summary>
	[Serializable]
	public class FilterReference : DashboardElementReference
	{
		public FilterReference(Guid toId)
			: base(toId)
		{
		}
	}

	/// <summary>A reference to a KPI of the dashboard.</summary>
	[Serializable]
	public class KpiReference : DashboardElementReference
	{
		public KpiReference(Guid toId)
			: base(toId)
		{
		}
	}

	/// <summary>How a filter condition compares a column with its value.</summary>
	[TypeConverter(typeof(ComparisonOperatorConverter))]
	public enum ComparisonOperator
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order, so inserting or moving one
		/// changes the number of every member after it.
		/// </summary>
		IsEqualTo,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		Contains,
		DoesNotContain,
		NotContains,
		StartsWith,
		EndsWith,
		IsEmpty,
		IsNotEmpty,
		IsNull,
		IsNotNull,
		IsNoNull,
		In,
		NotIn,
		IsEqualToOtherColumn,
		IsGreaterThenOtherColumn
	}

	/// <summary>
	/// The operators as the dashboard designer lists them: its standard values are (name, operator) pairs, and a name
	/// converts back to its operator.
	/// </summary>
	public sealed class ComparisonOperatorConverter : EnumConverter
	{
		/// <summary>
		/// The designer lists the operators in this order. ConvertFrom returns the first pair whose
		/// name matches, so a repeated name would hide the pairs after it.
		/// </summary>
		static readonly KeyValuePair<string, ComparisonOperator>[] Names =
		{
			Name("Is equal to", ComparisonOperator.IsEqualTo), Name("Is greater than", ComparisonOperator.GreaterThan),
			Name("Is greater than or equal to", ComparisonOperator.GreaterThanOrEqual), Name("Is less than", ComparisonOperator.LessThan),
			Name("Is less than or equal to", ComparisonOperator.LessThanOrEqual), Name("Contains", ComparisonOperator.Contains),
			Name("Does not contain", ComparisonOperator.DoesNotContain), Name("Not contains", ComparisonOperator.NotContains),
			Name("Starts with", ComparisonOperator.StartsWith), Name("Ends with", ComparisonOperator.EndsWith),
			Name("Is empty", ComparisonOperator.IsEmpty), Name("Is not empty", ComparisonOperator.IsNotEmpty),
			Name("Is null", ComparisonOperator.IsNull), Name("Is not null", ComparisonOperator.IsNotNull), Name("Has no null", ComparisonOperator.IsNoNull),
			Name("Is any of", ComparisonOperator.In), Name("Is none of", ComparisonOperator.NotIn),
			Name("Is equal to other column", ComparisonOperator.IsEqualToOtherColumn), Name("Is greater than other column", ComparisonOperator.IsGreaterThenOtherColumn)
		};

		public ComparisonOperatorConverter() : base(typeof(ComparisonOperator)) { }

		static KeyValuePair<string, ComparisonOperator> Name(string name, ComparisonOperator op)
		{
			return new KeyValuePair<string, ComparisonOperator>(name, op);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The standard values are the name/operator pairs themselves, not enum values.
			return new StandardValuesCollection(Names);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			foreach (KeyValuePair<string, ComparisonOperator> name in Names)
			{
				// Matching is exact and case-sensitive. A non-string value, or text that is no
				// display name here (such as the member name "IsEqualTo"), goes on to
				// EnumConverter's own conversion.
				if (name.Key == value as string)
				{
					return name.Value;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>How the conditions of a filter are joined.</summary>
	public enum FilterLogicalOperator
	{
		And,
		Or
	}

	/// <summary>One condition of a filter: a column compared with a value.</summary>
	[Serializable]
	public partial class Condition : DashboardElement
	{
		public ComparisonOperator Operator
		{
			get { return Get<ComparisonOperator>("Operator"); }
			set { Set("Operator", value); }
		}

		public object Value
		{
			get { return Get<object>("Value"); }
			set { Set("Value", value); }
		}

		/// <summary>
		/// The condition holds the column's id rather than the column, so it follows whatever
		/// column the dashboard's data view has under that id when read.
		/// </summary>
		public DataColumnReference DataColumnReference
		{
			get { return Get<DataColumnReference>("DataColumnReference"); }
			set { Set("DataColumnReference", value); }
		}
	}

	/// <summary>A named filter of a dashboard: conditions joined by its operator, and nested filters.</summary>
	[Serializable]
	public partial class Filter : DashboardElement
	{
		public Filter()
		{
			// Each filter gets its own Guid, which is the id a FilterReference points to.
			Id = Guid.NewGuid();
		}

		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		public FilterLogicalOperator LogicalOperator
		{
			get { return Get<FilterLogicalOperator>("LogicalOperator"); }
			set { Set("LogicalOperator", value); }
		}

		public ConditionCollection Conditions
		{
			// Created on first read through GetOrCreate, so there is no setter and callers add to
			// the returned collection.
			get { return GetOrCreate<ConditionCollection>("Conditions"); }
		}

		public FilterCollection ChildFilters
		{
			// Child filters are Filters themselves, so filters form a tree of any depth.
			get { return GetOrCreate<FilterCollection>("ChildFilters"); }
		}
	}

	/// <summary>A key performance indicator: the ranges a column's value falls in.</summary>
	[Serializable]
	public class Kpi : DashboardElement
	{
		public Kpi()
		{
			// Each new KPI gets a fresh Guid, which is the id a KpiReference points to.
			Id = Guid.NewGuid();
		}

		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		/// <summary>
		/// The KPI measures the column this reference resolves to in the dashboard's data view.
		/// </summary>
		public DataColumnReference DataColumn
		{
			get { return Get<DataColumnReference>("DataColumn"); }
			set { Set("DataColumn", value); }
		}

		public KpiRangeCollection Ranges
		{
			get { return GetOrCreate<KpiRangeCollection>("Ranges"); }
		}
	}

	/// <summary>A range of a KPI: the values from From to To, shown in its colour.</summary>
	[Serializable]
	public class KpiRange : DashboardElement
	{
		public KpiRange()
		{
			// Ranges also get their own Guid, though none of the reference types here points at
			// ranges.
			Id = Guid.NewGuid();
		}

		public Guid Id
		{
			get { return Get<Guid>("Id"); }
			set { Set("Id", value); }
		}

		public string Name
		{
			get { return Get<string>("Name"); }
			set { Set("Name", value); }
		}

		public string Description
		{
			get { return Get<string>("Description"); }
			set { Set("Description", value); }
		}

		public int From
		{
			get { return Get<int>("From"); }
			set { Set("From", value); }
		}

		public int To
		{
			get { return Get<int>("To"); }
			set { Set("To", value); }
		}

		public Color Color
		{
			get { return Get<Color>("Color"); }
			set { Set("Color", value); }
		}
	}

	/// <summary>
	/// Holds a data view's columns; unlike the other collections below, it checks what is added.
	/// </summary>
	[Serializable]
	public sealed class DataColumnCollection : WorkflowElementCollection<DataColumn>
	{
		public DataColumnCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		/// <summary>
		/// Used when a serialized collection is read back. The other collections below follow the
		/// same two-constructor pattern.
		/// </summary>
		private DataColumnCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>A column reads a source once: a column whose expression another column has is refused.</summary>
		protected override void AddItem(DataColumn item)
		{
			// Expressions are compared by their ToString text, and columns without an expression
			// are never checked. A second column with the expression text "Price * Qty" throws
			// before base.AddItem runs, leaving the collection unchanged.
			if (item.Expression != null && this.Any(c => c.Expression != null && c.Expression.ToString() == item.Expression.ToString()))
			{
				throw new DuplicateDataColumnExpressionException(string.Format("A data column reading {0} already exists.", item.Expression));
			}
			base.AddItem(item);
		}
	}

	/// <summary>A data column reading the same source as another one was added to a data view.</summary>
	[Serializable]
	public class DuplicateDataColumnExpressionException : Exception
	{
		/// <summary>
		/// The standard exception constructors, including the serialization one a Serializable
		/// exception needs to be read back.
		/// </summary>
		public DuplicateDataColumnExpressionException() { }
		public DuplicateDataColumnExpressionException(string message) : base(message) { }
		public DuplicateDataColumnExpressionException(string message, Exception inner) : base(message, inner) { }
		protected DuplicateDataColumnExpressionException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// Like the collections after it, this only fixes the element type of a
	/// WorkflowElementCollection and passes the qualified name and owner to the base.
	/// </summary>
	[Serializable]
	public sealed class DimensionCollection : WorkflowElementCollection<Dimension>
	{
		public DimensionCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private DimensionCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class FilterCollection : WorkflowElementCollection<Filter>
	{
		/// <summary>
		/// Also the type of each Filter's ChildFilters.
		/// </summary>
		public FilterCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private FilterCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class ConditionCollection : WorkflowElementCollection<Condition>
	{
		/// <summary>
		/// The type of each Filter's Conditions.
		/// </summary>
		public ConditionCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private ConditionCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class KpiCollection : WorkflowElementCollection<Kpi>
	{
		public KpiCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private KpiCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class KpiRangeCollection : WorkflowElementCollection<KpiRange>
	{
		/// <summary>
		/// The type of each Kpi's Ranges.
		/// </summary>
		public KpiRangeCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private KpiRangeCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class VisualCollection : WorkflowElementCollection<Visual>
	{
		public VisualCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private VisualCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class FilterReferenceCollection : WorkflowElementCollection<FilterReference>
	{
		public FilterReferenceCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private FilterReferenceCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class ChartDataFieldCollection : WorkflowElementCollection<ChartDataField>
	{
		public ChartDataFieldCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private ChartDataFieldCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	[Serializable]
	public sealed class ChartCategoryFieldCollection : WorkflowElementCollection<ChartCategoryField>
	{
		public ChartCategoryFieldCollection(string qualifiedName, WorkflowElement owner) : base(qualifiedName, owner) { }
		private ChartCategoryFieldCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
