/*
 * Carries the result of analyzing an expression. This includes the return type and member, the
 * activity id, the data field name, type and size, and the related workflow, activity, data
 * source, data model, form and subform field. References to model elements are NonSerialized, so
 * they are null after deserialization, while the scalar values and EntityQuery remain.
 */
using System;
using System.Data;
using System.Reflection;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Forms;

namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public sealed class SqExpressionInfo
	{
		[NonSerialized] Workflow workflow;
		[NonSerialized] Activity activity;
		[NonSerialized] DbTableDataSourceDefinition dataSource;
		[NonSerialized] DataModel dataModel;
		[NonSerialized] Form form;
		[NonSerialized] SubformField subformField;
		/// <summary>
		/// Not marked NonSerialized, so it is serialized along with the info.
		/// </summary>
		object entityQuery;

		internal SqExpressionInfo()
		{
		}

		public bool IsEmpty
		{
			get;
			internal set;
		}

		public Workflow Workflow
		{
			get { return workflow; }
			set { workflow = value; }
		}

		public Type ReturnType
		{
			get;
			internal set;
		}

		public MemberInfo ReturnMemberInfo
		{
			get;
			internal set;
		}

		/// <summary>
		/// True whenever ActivityId is not Guid.Empty, regardless of whether Activity is set.
		/// </summary>
		public bool HasActivity
		{
			get { return ActivityId != Guid.Empty; }
		}

		public Guid ActivityId
		{
			get;
			internal set;
		}

		public Activity Activity
		{
			get { return activity; }
			set { activity = value; }
		}

		public DbTableDataSourceDefinition DataSource
		{
			get { return dataSource; }
			set { dataSource = value; }
		}

		public DataModel DataModel
		{
			get { return dataModel; }
			set { dataModel = value; }
		}

		public Form Form
		{
			get { return form; }
			set { form = value; }
		}

		public SubformField SubformField
		{
			get { return subformField; }
			set { subformField = value; }
		}

		/// <summary>
		/// True for any non-empty DataFieldName.
		/// </summary>
		public bool HasDataField
		{
			get { return !String.IsNullOrEmpty(DataFieldName); }
		}

		public string DataFieldName
		{
			get;
			internal set;
		}

		public DbType DataFieldType
		{
			get;
			internal set;
		}

		public int DataFieldSize
		{
			get;
			internal set;
		}

		public object EntityQuery
		{
			get { return entityQuery; }
			set { entityQuery = value; }
		}
	}
}
