/*
 * Edits or adds a single row of an entity query in a DetailsView bound to a data source. In
 * OnPreInit the query's key members become the view's DataKeyNames. If the first key is in the
 * query string, a typed where clause with one parameter per key selects the row to edit; otherwise
 * the view switches to Insert mode. CreateChildControls wires the data manager to build a
 * DataContextManager for the entity namespace. Saving updates or inserts and then redirects back
 * to QueryDataView with the same queryPath; a failure shows an alert instead. Page_Load sets text
 * direction and emits client variables, and OnPreRender labels the buttons by mode.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Web.Configuration;
using System.Text;

using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Data;
using Forms = SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Js;
using SelleZo.Sequence.Studio.Controls;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Runtime;
using LinqExpressions = SelleZo.Sequence.Linq.Expressions;

namespace SelleZo.Sequence.Studio.Tables
{
	using EntityQueryPage = SelleZo.Sequence.Studio.BasePages.EntityQueryPage; // the Studio's own base page, not 039's
	public class QueryEditRow : EntityQueryPage
	{
		/// <summary>
		/// Maps each key member's name to its type kind; OnPreInit fills it.
		/// </summary>
		private readonly Dictionary<string, EntityTypeKind> dataKeyTypes = new Dictionary<string, EntityTypeKind>();

		protected HtmlGenericControl body;
		protected HtmlForm form1;
		protected Forms::AjaxManager ajaxManager;
		protected DataManagerControl dmDataManager;
		protected System.Web.UI.WebControls.Label lblTitle;
		protected DetailsView dvEditQuery;
		protected System.Web.UI.WebControls.Button btnUpdate;
		protected HtmlInputButton btnClose;
		protected HtmlInputReset btnReset;
		protected Forms::DataSource dsTableDataSource;

		protected void Page_Load(object sender, EventArgs e)
		{

			// The body's dir attribute follows the current user's reading direction.
			if (CurrentUser.CurrentUserInfo.Ltr)
			{
				body.Attributes["dir"] = "ltr";
			}
			else
			{
				body.Attributes["dir"] = "rtl";
			}

			InitializeClientScript();

		}


		#region Methods


		/// <summary>
		/// Sets the title only in Edit or Insert mode; ReadOnly mode leaves the label unchanged.
		/// </summary>
		protected void SetTitles(string queryName)
		{
			if (this.dvEditQuery.CurrentMode == DetailsViewMode.Edit)
			{
				this.lblTitle.Text = string.Format("{0}: {1}", RsFieldLabels.UpdateTable, queryName);
			}
			else if (this.dvEditQuery.CurrentMode == DetailsViewMode.Insert)
			{
				this.lblTitle.Text = string.Format("{0}: {1}", RsFieldLabels.AddRecordTo, queryName);
			}
		}

		private void InitializeClientScript()
		{
			StringBuilder collections = new StringBuilder();

			// Each value is written inside a JavaScript string literal. queryPath comes from the
			// request and is passed through JsUtil.StringToJsValueString first. The block is
			// registered under the key queryeditrow, so repeated registration emits it once.
			collections.AppendFormat("var tableId = \"{0}\";\n\t", this.TableId);
			collections.AppendFormat("var culture = \"{0}\";\n\t", GlobalizationInfo.Current.UICulture.Name);
			collections.AppendFormat("var approveDeleteQuestion = \"{0}\";\n\t", RsAlerts.ApproveDeleteQuestion);
			collections.AppendFormat("var queryPath = \"{0}\";\n\t", JsUtil.StringToJsValueString(Request["queryPath"]));

			ClientScript.RegisterClientScriptBlock(GetType(), "queryeditrow", collections.ToString(), true);
		}


		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);

			// A permission of None stops the request here in PreInit; any other level lets the
			// page continue.
			if (this.Permission == TablePermissionAccess.None)
			{
				throw new AccessViolationException("You don't have permission to view the table you are trying to access.");
			}

			// The rest of setup runs only when the DetailsView exists at this point.
			if (this.dvEditQuery != null)
			{
				this.dsTableDataSource.QueryName = this.QueryName;

				// DataKeyNames follow the key members' order, which the where clause below also
				// uses.
				this.dvEditQuery.DataKeyNames = this.EntityQuery.ElementType.KeyMembers.Select(key => key.Name).ToArray();

				foreach (EntityProperty key in this.EntityQuery.ElementType.KeyMembers)
				{
					this.dataKeyTypes[key.Name] = key.TypeKind;
				}

				// Only the first key name decides edit mode. With keys Id and Code, ?Id=5 means
				// edit, but a request without Id means insert even if Code is given.
				if (dvEditQuery.DataKeyNames.Length > 0
					&& Request.QueryString[dvEditQuery.DataKeyNames[0]] != null)
				{
					// Builds one clause per key member. A key present in the request becomes e.g.
					// Convert.ToInt32(it["Id"]) = @Id with a parameter read from the query string.
					// A missing or empty key becomes "... = null" with a parameter that has no
					// source. The clauses are joined with "and".
					String[] wheres = new String[EntityQuery.ElementType.KeyMembers.Count()];
					int i = 0;
					foreach (EntityProperty key in this.EntityQuery.ElementType.KeyMembers)
					{
						if (!String.IsNullOrEmpty(Request[key.Name]))
						{
							wheres[i++] = string.Format("{0} = @{1}", this.CreateTypedColumnLinqExpression(key), key.Name);
							dsTableDataSource.WhereParameters.Add(new QueryStringParameter(key.Name, EntityTypeKindConverter.GetDbType(key.TypeKind), key.Name));
						}
						else
						{
							wheres[i++] = string.Format("{0} = null", CreateTypedColumnLinqExpression(key));
							dsTableDataSource.WhereParameters.Add(new Parameter(key.Name, EntityTypeKindConverter.GetDbType(key.TypeKind)));
						}
					}

					dsTableDataSource.Where = String.Join(" and ", wheres);
				}
				else
				{
					dvEditQuery.ChangeMode(DetailsViewMode.Insert);
				}

				// The title is set on the first request only; on postback the label keeps the text
				// it held.
				if (!this.IsPostBack)
				{
					this.SetTitles(EntityQuery.Name.LocalName);
				}

				// The view's rows are produced by EntityQueryDetailsViewRowGenerator for this
				// query.
				dvEditQuery.RowsGenerator = new EntityQueryDetailsViewRowGenerator(EntityQuery);
			}
		}

		/// <summary>
		/// Wraps the column access it["Name"] in a conversion that matches the property's type
		/// kind, so it compares against the typed parameter. Decimal and Currency share ToDecimal,
		/// and DateTime and Date share ToDateTime. The binary, string, variant, object, XML, stream
		/// and record kinds compare as strings. None yields an empty string, and any kind not
		/// listed falls through to the unconverted it["Name"].
		/// </summary>
		private string CreateTypedColumnLinqExpression(EntityProperty property)
		{
			switch (property.TypeKind)
			{
				case EntityTypeKind.None:
					return string.Empty;
				case EntityTypeKind.Boolean:
					return string.Format("Convert.ToBoolean(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Byte:
					return string.Format("Convert.ToByte(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Char:
					return string.Format("Convert.ToChar(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Decimal:
				case EntityTypeKind.Currency:
					return string.Format("Convert.ToDecimal(it[\"{0}\"])", property.Name);
				case EntityTypeKind.DateTime:
				case EntityTypeKind.Date:
					return string.Format("Convert.ToDateTime(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Double:
					return string.Format("Convert.ToDouble(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Binary:
				case EntityTypeKind.String:
				case EntityTypeKind.Variant:
				case EntityTypeKind.Object:
				case EntityTypeKind.Xml:
				case EntityTypeKind.Stream:
				case EntityTypeKind.Record:
					return string.Format("Convert.ToString(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Guid:
					// Guids use RuntimeFuncs.ToGuid, written with its full type name inside the
					// expression.
					return string.Format("{0}.ToGuid(it[\"{1}\"])", typeof(RuntimeFuncs).FullName, property.Name);
				case EntityTypeKind.Int16:
					return string.Format("Convert.ToInt16(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Int32:
					return string.Format("Convert.ToInt32(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Int64:
					return string.Format("Convert.ToInt64(it[\"{0}\"])", property.Name);
				case EntityTypeKind.SByte:
					return string.Format("Convert.ToSByte(it[\"{0}\"])", property.Name);
				case EntityTypeKind.Single:
					return string.Format("Convert.ToSingle(it[\"{0}\"])", property.Name);
				case EntityTypeKind.UInt16:
					return string.Format("Convert.ToUInt16(it[\"{0}\"])", property.Name);
				case EntityTypeKind.UInt32:
					return string.Format("Convert.ToUInt32(it[\"{0}\"])", property.Name);
				case EntityTypeKind.UInt64:
					return string.Format("Convert.ToUInt64(it[\"{0}\"])", property.Name);
			}

			return string.Format("it[\"{0}\"]", property.Name);
		}

		#endregion Methods


		#region Events Handlers


		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		protected override void CreateChildControls()
		{
			// The handler is attached before base.CreateChildControls runs, so it is in place when
			// child controls are built.
			this.dmDataManager.DataContextManagerCreating += new EventHandler<DataManagerControlEventArgs>(this.OnDataContextManagerCreating);

			base.CreateChildControls();
		}

		private void OnDataContextManagerCreating(object sender, DataManagerControlEventArgs e)
		{
			// WorkflowRuntime.Engine supplies the model service and also acts as the manager's
			// service provider; the model is the one for this page's entity namespace.
			IEntityDataModelService service = WorkflowRuntime.Engine.GetService<IEntityDataModelService>();

			EntityDataModel model = service.GetDataModel(this.EntityNamespace);

			e.DataContextManager = new DataContextManager(model, WorkflowRuntime.Engine);
		}

		protected void dvEditQuery_DataBound(object sender, EventArgs e)
		{
			// Styling applies only in Edit and Insert modes. Every row gets a height of 25px. In
			// two-cell rows, the first control of the value cell gets a fixed size and font if it
			// is a WebControl. For a date picker, its inner DateInput gets the same font.
			if (dvEditQuery.CurrentMode != DetailsViewMode.ReadOnly)
			{
				foreach (DetailsViewRow row in this.dvEditQuery.Rows)
				{
					row.Height = Unit.Pixel(25);

					if (row.Cells.Count.Equals(2) && row.Cells[1].HasControls())
					{
						WebControl webControl = row.Cells[1].Controls[0] as WebControl;

						if (webControl != null)
						{
							webControl.Width = Unit.Pixel(220);
							webControl.Height = Unit.Pixel(21);
							webControl.Style["font-size"] = "11px !important";
							webControl.Style["font-family"] = "'Segoe UI', Verdana, Tahom !important";
						}

						if (webControl is SelleZo.Rad.Web.UI.RadDatePicker)
						{
							webControl = ((SelleZo.Rad.Web.UI.RadDatePicker)webControl).DateInput;
							webControl.Style["font-size"] = "11px !important";
							webControl.Style["font-family"] = "'Segoe UI', Verdana, Tahom !important";
						}
					}
				}
			}
		}

		protected void btnUpdate_Click(object sender, EventArgs e)
		{
			try
			{
				if (dvEditQuery.CurrentMode == DetailsViewMode.Edit)
				{
					// UpdateItem(true) and InsertItem(true) run validation first. The redirect
					// passes false, so the response is not ended with a thread abort. Any
					// exception goes to the catch, which registers a startup alert instead of
					// redirecting.
					dvEditQuery.UpdateItem(true);
				}
				else if (dvEditQuery.CurrentMode == DetailsViewMode.Insert)
				{
					dvEditQuery.InsertItem(true);
				}

				Response.Redirect(String.Format("QueryDataView.aspx?Mode=Edit&queryPath={0}", Request["queryPath"]), false);
			}
			catch
			{
				StringBuilder builder = new StringBuilder();

				builder.AppendFormat("alert(\"{0}\");\n", RsAlerts.FailedSaveDataToTable);

				this.ClientScript.RegisterStartupScript(typeof(Page), "SaveError", builder.ToString(), true);
			}
		}

		#endregion Events Handlers

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The button reads Update in Edit mode and Add in every other mode, including Insert.
			if (dvEditQuery.CurrentMode == DetailsViewMode.Edit)
			{
				btnUpdate.Text = RsButtons.Update;
			}
			else
			{
				btnUpdate.Text = RsButtons.Add;
			}

			btnClose.Value = RsButtons.Close;
			btnReset.Value = RsButtons.Reset;
		}
	}
}
