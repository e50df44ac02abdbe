// Stand-in for ERPConnect's RFC function, parameter, structure and table types (see
// R3Connection.cs): the values of one call of a function module, laid out as the module's
// interface declares them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ERPConnect
{
	public enum RFCTYPE
	{
		RFCTYPE_CHAR = 0,
		RFCTYPE_DATE = 1,
		RFCTYPE_BCD = 2,
		RFCTYPE_TIME = 3,
		RFCTYPE_BYTE = 4,
		RFCTYPE_TABLE = 5,
		RFCTYPE_NUM = 6,
		RFCTYPE_FLOAT = 7,
		RFCTYPE_INT = 8,
		RFCTYPE_INT2 = 9,
		RFCTYPE_INT1 = 10,
		RFCTYPE_STRUCTURE = 17,
		RFCTYPE_STRING = 29,
		RFCTYPE_XSTRING = 30
	}

	public class RFCFunction
	{
		private readonly R3Connection connection;
		private readonly Action<RFCFunction> module;

		internal RFCFunction(R3Connection connection, string name, Action<RFCFunction> module)
		{
			this.connection = connection;
			this.module = module;
			Name = name;
			Exports = new RFCParameterCollection();
			Imports = new RFCParameterCollection();
			Changings = new RFCParameterCollection();
			Tables = new RFCTableCollection();
		}

		public string Name { get; private set; }

		/// <summary>What the caller sends (the module's IMPORTING parameters).</summary>
		public RFCParameterCollection Exports { get; private set; }

		/// <summary>What the module gives back (its EXPORTING parameters).</summary>
		public RFCParameterCollection Imports { get; private set; }

		public RFCParameterCollection Changings { get; private set; }

		public RFCTableCollection Tables { get; private set; }

		/// <summary>
		/// Runs the module on the stand-in system with the values set, and fills the values it
		/// gives back.
		/// </summary>
		public void Execute()
		{
			connection.EnsureOpen();
			module(this);
		}
	}

	public class RFCParameter
	{
		private object value;

		internal RFCParameter(string name, RFCTYPE type, int length, int decimals)
		{
			Name = name;
			Type = type;
			Length = length;
			Decimals = decimals;
		}

		public string Name { get; private set; }

		public RFCTYPE Type { get; private set; }

		public int Length { get; private set; }

		public int Decimals { get; private set; }

		/// <summary>
		/// A character value longer than the parameter is cut to its length, as the system does.
		/// </summary>
		public object ParamValue
		{
			get { return value; }
			set
			{
				var text = value as string;
				if (text != null && Type == RFCTYPE.RFCTYPE_CHAR && Length > 0 && text.Length > Length)
					value = text.Substring(0, Length);
				this.value = value;
			}
		}

		public bool IsStructure()
		{
			return Type == RFCTYPE.RFCTYPE_STRUCTURE;
		}

		public bool IsTable()
		{
			return Type == RFCTYPE.RFCTYPE_TABLE;
		}

		public RFCStructure ToStructure()
		{
			return (RFCStructure)value;
		}

		public RFCTable ToTable()
		{
			return (RFCTable)value;
		}
	}

	public class RFCParameterCollection : IEnumerable<RFCParameter>
	{
		private readonly List<RFCParameter> parameters = new List<RFCParameter>();

		internal RFCParameter Add(string name, RFCTYPE type, int length, int decimals)
		{
			var parameter = new RFCParameter(name, type, length, decimals);
			parameters.Add(parameter);
			return parameter;
		}

		public int Count
		{
			get { return parameters.Count; }
		}

		public RFCParameter this[int index]
		{
			get { return parameters[index]; }
		}

		/// <summary>
		/// A name the interface lacks raises an error, as the library does.
		/// </summary>
		public RFCParameter this[string name]
		{
			get
			{
				var parameter = parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
				if (parameter == null)
					throw new ERPException("The function has no parameter '" + name + "'.");
				return parameter;
			}
		}

		public IEnumerator<RFCParameter> GetEnumerator()
		{
			return parameters.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RFCTableColumn
	{
		internal RFCTableColumn(string name, int length, int decimals, RFCTYPE type, int offset)
		{
			Name = name;
			Length = length;
			Decimals = decimals;
			Type = type;
			Offset = offset;
		}

		public string Name { get; private set; }

		public int Length { get; private set; }

		public int Decimals { get; private set; }

		public RFCTYPE Type { get; private set; }

		public int Offset { get; private set; }
	}

	public class RFCTableColumnCollection : IEnumerable<RFCTableColumn>
	{
		private readonly List<RFCTableColumn> columns = new List<RFCTableColumn>();

		public RFCTableColumn Add(string name, int length, int decimals, RFCTYPE type, int offset)
		{
			var column = new RFCTableColumn(name, length, decimals, type, offset);
			columns.Add(column);
			return column;
		}

		public int FixedLength { get; set; }

		public int Count
		{
			get { return columns.Count; }
		}

		public RFCTableColumn this[int index]
		{
			get { return columns[index]; }
		}

		internal int IndexOf(string name)
		{
			int index = columns.FindIndex(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
				throw new ERPException("There is no field '" + name + "'.");
			return index;
		}

		public IEnumerator<RFCTableColumn> GetEnumerator()
		{
			return columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RFCStructure
	{
		private readonly RFCTableColumnCollection columns;
		private readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public RFCStructure()
			: this(new RFCTableColumnCollection())
		{
		}

		internal RFCStructure(RFCTableColumnCollection columns)
		{
			this.columns = columns;
		}

		public RFCTableColumnCollection Columns
		{
			get { return columns; }
		}

		public object this[int index]
		{
			get { object value; return values.TryGetValue(index, out value) ? value : null; }
			set { values[index] = value; }
		}

		public object this[string name]
		{
			get { return this[columns.IndexOf(name)]; }
			set { this[columns.IndexOf(name)] = value; }
		}
	}

	public class RFCStructureCollection : IEnumerable<RFCStructure>
	{
		private readonly List<RFCStructure> rows = new List<RFCStructure>();

		internal void Add(RFCStructure row)
		{
			rows.Add(row);
		}

		public int Count
		{
			get { return rows.Count; }
		}

		public RFCStructure this[int index]
		{
			get { return rows[index]; }
		}

		public IEnumerator<RFCStructure> GetEnumerator()
		{
			return rows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RFCTable
	{
		private readonly RFCTableColumnCollection columns = new RFCTableColumnCollection();
		private readonly RFCStructureCollection rows = new RFCStructureCollection();

		public RFCTable()
		{
		}

		public RFCTable(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		public RFCTableColumnCollection Columns
		{
			get { return columns; }
		}

		public RFCStructureCollection Rows
		{
			get { return rows; }
		}

		public int RowCount
		{
			get { return rows.Count; }
		}

		/// <summary>
		/// The rows as an ADO.NET table with one column per field.
		/// </summary>
		public System.Data.DataTable ToADOTable()
		{
			var table = new System.Data.DataTable(Name);
			foreach (var column in columns)
				table.Columns.Add(column.Name);
			foreach (var row in rows)
				table.Rows.Add(Enumerable.Range(0, columns.Count).Select(i => row[i]).ToArray());
			return table;
		}

		public RFCStructure AddRow()
		{
			var row = new RFCStructure(columns);
			rows.Add(row);
			return row;
		}
	}

	public class RFCTableCollection : IEnumerable<RFCTable>
	{
		private readonly List<RFCTable> tables = new List<RFCTable>();

		internal void Add(RFCTable table)
		{
			tables.Add(table);
		}

		public int Count
		{
			get { return tables.Count; }
		}

		public RFCTable this[int index]
		{
			get { return tables[index]; }
		}

		/// <summary>
		/// Setting a table the interface declares replaces it with the caller's table.
		/// </summary>
		public RFCTable this[string name]
		{
			get
			{
				var table = tables.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
				if (table == null)
					throw new ERPException("The function has no table '" + name + "'.");
				return table;
			}
			set
			{
				int index = tables.FindIndex(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
				if (index < 0)
					throw new ERPException("The function has no table '" + name + "'.");
				tables[index] = value;
			}
		}

		public IEnumerator<RFCTable> GetEnumerator()
		{
			return tables.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
