/*
 * Describes one command parameter of a database data source. Each setting is stored through the
 * element's Get and Set, keyed by the property name.
 */
using System;
using System.Data;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// A command parameter of a <see cref="DbDataSourceDefinition"/>; Value is the expression that
	/// gives the value when the context passes none.
	/// </summary>
	[Serializable]
	public class DbDataSourceParameter : WorkflowElement
	{
		public DbDataSourceParameter()
		{
		}

		public DbDataSourceParameter(string parameterName, DbType dbType)
			: this(parameterName, dbType, null)
		{
		}

		public DbDataSourceParameter(string parameterName, DbType dbType, SqExpression value)
		{
			// The constructor assigns through the property setters, so these values land in the
			// same stored entries as later assignments do.
			ParameterName = parameterName;
			DbType = dbType;
			Value = value;
		}

		public string ParameterName
		{
			get { return Get<string>("ParameterName"); }
			set { Set("ParameterName", value); }
		}

		public DbType DbType
		{
			// An unset DbType reads as String and an unset Direction as Input. Size, Precision and
			// Scale use the Get overload that takes no explicit default.
			get { return Get("DbType", DbType.String); }
			set { Set("DbType", value); }
		}

		public ParameterDirection Direction
		{
			get { return Get("Direction", ParameterDirection.Input); }
			set { Set("Direction", value); }
		}

		public int Size
		{
			get { return Get<int>("Size"); }
			set { Set("Size", value); }
		}

		public byte Precision
		{
			get { return Get<byte>("Precision"); }
			set { Set("Precision", value); }
		}

		public byte Scale
		{
			get { return Get<byte>("Scale"); }
			set { Set("Scale", value); }
		}

		public SqExpression Value
		{
			get { return Get<SqExpression>("Value"); }
			// The expression is stored as given; it is not evaluated here.
			set { Set("Value", value); }
		}
	}
}
