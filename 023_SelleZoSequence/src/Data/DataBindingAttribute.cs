using System;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Binds a property to the table column named ColumnName. Type names the class a value is
	/// XML-serialized as; Encrypt stores the value encrypted.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class DataBindingAttribute : Attribute
	{
		public DataBindingAttribute(string columnName)
			: this(columnName, null)
		{
		}

		public DataBindingAttribute(string columnName, Type type, bool encrypt = false)
		{
			ColumnName = columnName;
			Type = type;
			Encrypt = encrypt;
		}

		public DataBindingAttribute(string columnName, bool encrypt)
			: this(columnName, null, encrypt)
		{
		}

		public string ColumnName { get; }

		public Type Type { get; }

		public bool Encrypt { get; }
	}
}
