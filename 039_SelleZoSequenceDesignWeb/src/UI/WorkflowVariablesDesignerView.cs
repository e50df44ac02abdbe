/*
 * Shared row model and base class for the grids that edit a workflow's local and global variables.
 * Derived views supply the row list, the binding and the expression options. The base adds a
 * placeholder row to an empty list, treats that lone placeholder as an empty collection, and
 * offers helpers that turn short type names into types and types into display strings. A nested
 * data context manager preloads every association of the model's default queries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SelleZo.Extensions;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.ComponentModel.Design;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Linq.Mapping;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI
{
	/// <summary>
	/// One grid row; on save it becomes a WorkflowVariable, and value types become nullable.
	/// </summary>
	[Serializable]
	public class WorkflowVariableDataItem
	{
		public string Name { get; set; }
		public string Alias { get; set; }
		public Type Type { get; set; }
		public string SourceValue { get; set; }

		public bool IsVisible { get; set; }
		public bool IsGlobal { get; set; }
		public int? Size { get; set; }

		/// <summary>
		/// Defaults to true; it takes effect only through UsingMax.
		/// </summary>
		private bool usingMax = true;

		internal bool UsingMax
		{
			get
			{
				// False for every type but string, whatever flag was stored.
				return Type == typeof(string) && usingMax;
			}
			set
			{
				usingMax = value;
			}
		}
	}

	public abstract class WorkflowVariablesDesignerView
		: WorkflowElementDesignerView<Workflow>
	{
		internal abstract List<WorkflowVariableDataItem> WorkflowVariables { get; set; }
		internal abstract void EnsureDataSource();

		#region Helpers

		protected abstract void BindData();

		protected Workflow Workflow
		{
			get { return this.Host.WorkflowElement; }
		}

		internal bool IsEmptyVariableCollection
		{
			get
			{
				// A lone row typed object, as NewWorkflowVariableDataItem creates, counts as
				// empty, so an untouched placeholder is not saved; two rows never count as empty,
				// even when both are object.
				return this.WorkflowVariables.Count == 0 ||
					(this.WorkflowVariables.Count == 1 && (this.WorkflowVariables[0].Type == null || this.WorkflowVariables[0].Type == typeof(object)));
			}
		}

		protected abstract Expressions.WorkflowExpressionWizardOptions CreateExpressionOptions(System.Web.UI.WebControls.GridViewRow row);

		#region InitUI

		protected void InitUI(bool isGlobal)
		{
			// An empty list gets one placeholder row so the grid always shows an editable line.
			if (this.WorkflowVariables.Count == 0)
			{
				WorkflowVariableDataItem newItem = NewWorkflowVariableDataItem(isGlobal);
				this.WorkflowVariables.Add(newItem);
			}

			this.BindData();
		}

		protected WorkflowVariableDataItem NewWorkflowVariableDataItem(bool isGlobal)
		{
			return new WorkflowVariableDataItem()
			{
				Name = string.Empty,
				SourceValue = string.Empty,
				Type = typeof(object),
				IsGlobal = isGlobal,
				IsVisible = true
			};
		}
		#endregion

		protected Type TypeNameToType(string typeName)
		{
			// typeName must not be null. "" becomes "System.Object", "Int32" becomes
			// "System.Int32" and "System.String" is unchanged; without an assembly name
			// Type.GetType resolves only core library types and returns null otherwise.
			if (typeName == string.Empty)
			{
				typeName = "Object";
			}

			if (!typeName.StartsWith("System."))
			{
				typeName = "System." + typeName;
			}

			return Type.GetType(typeName);
		}

		/// <summary>
		/// This method checks if a value of one type is implicitly convertible to another.
		/// </summary>
		/// <param name="fromType">The type of the value that we need to convert.</param>
		/// <param name="toType">The type that we need to convert to.</param>
		/// <returns><c>true</c> if the type can be converted; otherwise, <c>false</c></returns>
		protected bool IsTypeConvertibleToOtherType(Type fromType, Type toType)
		{
			//check if the fromType is derived from toType
			if (toType.IsAssignableFrom(fromType))
			{
				return true;
			}

			//check whether the fromType declares conversion to toType
			TypeConverter converter = TypeDescriptor.GetConverter(fromType);
			if (converter != null)
			{
				if (converter.CanConvertTo(toType))
					return true;
			}

			return false;
		}

		protected string ToStringUtil(object o)
		{
			if (o != null)
			{
				return o.ToString();
			}
			return "";
		}

		#endregion

		protected string VariableTypeToString(WorkflowVariableDataItem item)
		{
			if (item.Type == null)
				return string.Empty;

			// Nullable is stripped, so Int32? and Int32 both show "System.Int32"; a row without a
			// type shows an empty string.
			return TypeUtil.GetNonNullableType(item.Type).FullName;
		}

		protected class TableDataContextManager : DataContextManager
		{
			internal TableDataContextManager(SelleZo.Sequence.Data.DataModel primaryModel, IServiceProvider serviceProvider)
				: base(primaryModel, serviceProvider)
			{
			}

			protected override IEntityProvider CreateQueryProvider(EntityModel model)
			{
				// The base provider's load options are changed in place, then returned.
				IEntityProvider queryProvider = base.CreateQueryProvider(model);
				EntityLoadOptions loadOptions = queryProvider.LoadOptions;

				foreach (EntityQuery query in model.DefaultContainer.Queries)
				{
					// Every association of each default query's element type is included, so
					// related entities load with the query.
					foreach (EntityAssociation association in query.ElementType.Associations)
						loadOptions.Include(association);
				}

				return queryProvider;
			}

		}
	}
}
