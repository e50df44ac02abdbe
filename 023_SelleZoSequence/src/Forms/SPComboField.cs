namespace SelleZo.Sequence.Forms
{
	using System;
	using System.Data;
	using System.Text;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;
	using SelleZo.Sequence.ProcessModel.ComponentModel;
	using SelleZo.Sequence.Utility;

	/// <summary>
	/// Represents the form combo sp field, that allows user to select one of the options from a sp.
	/// </summary>
	[Serializable]
	[FormFieldMetadata(
		"{45725bb6-7502-4b23-84a4-2b51767a9f58}",
		"cmb")]
	[DeploymentActions(DatabaseObjectField = "DataSource", CanBeSelectedForImport = true)]
	public class SPComboField : ListField
	{
		#region Constants

		/// <summary>
		/// Parameter name constant
		/// </summary>
		public const string PageSizeParameterName = "@pageSize";

		/// <summary>
		/// Parameter name constant
		/// </summary>
		public const string PageNumberParameterName = "@pageNum";

		/// <summary>
		/// Parameter name constant
		/// </summary>
		public const string SearchValueParameterName = "@searchValue";

		/// <summary>
		/// Parameter name constant
		/// </summary>
		public const string FieldValueParameterName = "@fieldValue";

		/// <summary>
		/// Parameter type constant
		/// </summary>
		public const DbType PageSizeParameterType = DbType.Int32;

		/// <summary>
		/// Parameter type constant
		/// </summary>
		public const DbType PageNumberParameterType = DbType.Int32;

		/// <summary>
		/// Parameter type constant
		/// </summary>
		public const DbType SearchValueParameterType = DbType.String;

		/// <summary>
		/// Parameter type constant
		/// </summary>
		public const DbType FieldValueParameterType = DbType.String;
		#endregion

		internal override string DefaultCssClass
		{
			get
			{
				return "FormTxt";
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IDataSourceDefinition"/> that defines data source for the value of the current <see cref="FormField"/>.
		/// </summary>
		public override IDataSourceDefinition DataSource
		{
			get
			{
				return base.DataSource;
			}
			set
			{
				// Null is rejected. A source that is not a DbDataSourceDefinition, or whose
				// command type is not a stored procedure, is rejected with ArgumentException before
				// anything is stored.
				Guard.ArgumentNotNull("value", value);

				var dbDataSource = value as DbDataSourceDefinition;
				if (dbDataSource == null)
				{
					throw new ArgumentException("The data source must be a database data source.", "value");
				}

				var commandType = dbDataSource.CommandType;
				if (commandType != CommandType.StoredProcedure)
				{
					throw new ArgumentException("The data source command type must be a stored procedure.", "value");
				}

				// The source is stored only after the checks above succeed.
				base.DataSource = value;
			}
		}
		/// <summary>
		/// Returns the design mode html
		/// </summary>
		/// <param name="isMultiple"></param>
		/// <param name="isLtr"></param>
		/// <returns></returns>
		public override string DisplayFieldDesignMode(bool isMultiple, bool isLtr)
		{
			StringBuilder html = new StringBuilder();

			if (isMultiple)
			{
				// A multiple form shows a textbox, an arrow button and a hidden list of size 10;
				// the "txt" hidden input carries the selected value.
				html.AppendFormat(
					@"<input type=""text"" id=""textbox{0}"" style=""width:{1}px;"" class=""{2}"">",
					this.Name,
					this.Style.Width,
					this.Style.ClassName);
				// This closes the cell opened by the caller's wrapping markup, so the output
				// assumes it is placed inside a table row.
				html.AppendFormat(@"</td><td><div id=""Browse{0}"" class=""clsArrowBtnCont""></div><br>", this.Name);
				html.AppendFormat(
					@"<table border=""0"" style=""z-index:10;display:none;position:absolute;"" name=""WrapTable{0}"" id=""WrapTable{0}"">",
					this.Name);
				html.AppendFormat(
					@"<tr><td><select class=""FormCombo"" $fieldStyle$ id=""listbox{0}"" name=""listbox{0}"" style=""width:216px;"" size=""10"">",
					this.Name);
				html.Append(@"$rowSource$ </select></td></tr></table>");
				html.AppendFormat(@"<input type=""hidden"" id=""txt{0}"" name=""txt{0}"">", this.Name);
			}
			else
			{
				html.AppendFormat(
					@"<table $direction$ cellspacing=""4"" cellpadding=""0"" title=""sp combo box"" tag=""{0}""  id=""T{1}"" $customMethod$ valign=""top"" class=""FormTable"" style=""position:absolute;z-index:{2};top:{3}px;left:{4}px;""><tr><td>",
					this.Id,
					this.Name,
					this.Style.ZIndex,
					this.Style.Top,
					this.Style.Left);
				// The textbox is 15 narrower than the field, e.g. 200 gives 185, which leaves room
				// for the arrow button cell.
				html.AppendFormat(
					@"<input type=""text"" style=""width:{0}px;height:{1}px;z-index:{2};"" id=""textbox{3}"" name=""textbox{3}"" class=""{4}""",
					this.Style.Width - 15,
					this.Style.Height,
					this.Style.ZIndex,
					this.Name,
					this.Style.ClassName);
				html.AppendFormat(
					@" $fieldStyle$ ></td><td><div id=""Browse{0}"" class=""clsArrowBtn"" style=""z-index:{1}""></div></td></tr></table>",
					this.Name,
					this.Style.ZIndex);
			}

			return DisplayFieldGeneralInformation(html.ToString(), isMultiple, isLtr);
		}

		/// <summary>
		/// Creates a new instance of <see cref="DbDataSourceDefinition"/>
		/// </summary>
		/// <returns>Returns the newly created <see cref="DbDataSourceDefinition"/></returns>
		protected override IDataSourceDefinition CreateFieldSource()
		{
			// A new combo reads from a stored procedure on the default connection, with the
			// procedure name still empty.
			return new DbDataSourceDefinition() { UseDefaultConnection = true, CommandText = string.Empty, CommandType = CommandType.StoredProcedure };
		}
	}
}
