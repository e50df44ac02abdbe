/*
 * Code-behind for a dialog that edits the filter of an EntityDataSource element, in one of three
 * views of WhereMultiView: a structured where editor (0), a free-text statement editor (1) or a
 * plain parameter list for service sources (2). The isTable query value selects table or service
 * behavior, and service sources always use the parameter list. On the first request, OnLoad
 * decides once whether to leave the structured editor, keeping that choice and its guard flag in
 * ViewState. The editors are filled from cloned copies of the control's parameters. OK saves the
 * active view's values in a designer transaction and returns a closing script; Cancel only returns
 * the script.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Design.Web;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design;
using SelleZo.Sequence.ComponentModel;
using System.Web;
using System.ComponentModel.Design;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
	public partial class DataSourceWhereParametersWizard : FormElementDesignSurfacePage
	{
		/// <summary>
		/// Null on postbacks in custom mode, when MakeConfigureWhere builds no structured
		/// presenter.
		/// </summary>
		private EntityDataSourceConfigureWhere configureWhere;

		public override WebDesignerWindowType WindowType
		{
			get { return WebDesignerWindowType.Toolbox; }
		}

		/// <summary>
		/// Makes the LoadState-based mode decision happen only once per dialog.
		/// </summary>
		private bool IsWhereCustomSet
		{
			get
			{
				return this.ViewState.Get<bool>("isWhereCustomSet", false);
			}
			set
			{
				this.ViewState.Set<bool>("isWhereCustomSet", value);
			}
		}

		/// <summary>
		/// Service sources always count as custom, whatever is stored in ViewState, so the
		/// structured editor is never used for them.
		/// </summary>
		private bool IsWhereCustom
		{
			get
			{
				if (this.IsService)
					return true;

				return this.ViewState.Get<bool>("isWhereCustom");
			}
			set
			{
				this.ViewState.Set<bool>("isWhereCustom", value);
			}
		}

		/// <summary>
		/// True unless isTable parses as true. For example, "?isTable=true" gives false, while a
		/// missing value or "?isTable=yes" fails to parse, leaves test false and gives true.
		/// </summary>
		private bool IsService
		{
			get
			{
				bool test = false;

				bool.TryParse(Request.QueryString["isTable"], out test);

				return !test;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			IEntityDataSourceConfigureWhereView view = GetWhereView();
			this.configureWhere = MakeConfigureWhere(view);

			if (this.IsWhereCustomSet == false)
			{
				this.IsWhereCustomSet = true;
				// When LoadState returns false, the filter cannot be shown in the structured
				// editor and the dialog switches to a custom view.
				this.IsWhereCustom = !this.configureWhere.LoadState();
			}

			if (this.IsWhereCustom)
			{
				if (!IsService)
				{
					this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("WhereMultiView").ActiveViewIndex = 1;
					// Only the first request copies values from the control; after that the editor
					// keeps its own view state.
					if (!IsPostBack)
					{
						this.SetupExpressionEditor();
					}
				}
				else
				{
					this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("WhereMultiView").ActiveViewIndex = 2;
					// Called on every load; the method itself skips all work on postbacks.
					this.SetupServiceEditor();
				}
			}
			base.OnLoad(e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.IsWhereCustom)
			{
				this.DataSourceWizardForm.ActivePage.FindControl<LinkButton>("AdvancedModeLinkButton").Visible = false;
			}
		}

		protected void OnOkButtonClick(object sender, EventArgs e)
		{
			using (FormDesignSession session = this.CreateElementWriteSession())
			{
				// Picks the save path that matches the visible view: structured editor, service
				// parameter list or free-text statement.
				TransactedChangeCallback callback = null;
				if (this.IsWhereCustom == false)
				{
					callback = new TransactedChangeCallback(this.SaveWhereConfiguration);
				}
				else if (this.IsService)
				{
					callback = new TransactedChangeCallback(this.SaveServiceEditor);
				}
				else
				{
					callback = new TransactedChangeCallback(this.SaveWhereExpression);
				}
				ControlDesigner.InvokeTransactedChange(((FormElementDesigner)(session.ElementDesigner as ControlDesignerAdapter)).Component, callback, session, @"SaveWhereParameters");
				this.WriteResponse();
			}
		}

		protected void OnCancelButtonClick(object sender, EventArgs e)
		{
			this.WriteResponse();
		}

		protected void OnAdvancedModeLinkButtonClick(object sender, EventArgs e)
		{
			this.IsWhereCustom = true;
			this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("WhereMultiView").ActiveViewIndex = 1;
			// Unlike the first-request path in OnLoad, this fills the editor on each click, using
			// the control's saved Where and parameters.
			this.SetupExpressionEditor();
		}

		/// <summary>
		/// Same closing script as the order-by dialog: sets window.returnValue to [true], calls
		/// top.closeDialog, then ends the response.
		/// </summary>
		private void WriteResponse()
		{
			this.Response.Write(@"<html><head><script type=""text/javascript""><!--//");
			this.Response.Write("\n");
			this.Response.Write(@"window.returnValue=");
			this.Response.Write("[true];");
			this.Response.Write("\n");
			this.Response.Write(@"top.closeDialog(window)");
			this.Response.Write("\n");
			this.Response.Write("\n");
			this.Response.Write(@"//-->");
			this.Response.Write("\n");
			this.Response.Write(@"</script></head><body></body></html>");
			this.Response.End();
		}

		/// <summary>
		/// Copies the values from the control. Parameters are cloned, so they stay separate from the
		/// control until the dialog is saved.
		/// </summary>
		private void SetupExpressionEditor()
		{
			SelleZo.Sequence.Web.UI.EntityDataSource ds = this.GetElementComponent() as SelleZo.Sequence.Web.UI.EntityDataSource;
			IEntityDataSourceStatementView editor = this.GetParametersExpressionView();
			editor.AutoGen = ds.AutoGenerateWhereClause;
			editor.Statement = ds.Where;
			foreach (Parameter p in ds.WhereParameters)
			{
				editor.Parameters.Add((Parameter)((ICloneable)p).Clone());
			}
		}

		/// <summary>
		/// Offers only In and InOut query parameters as choices, mapped by name to CLR type. If the
		/// designer has no query parameters, AvailableParameters is set to null. Two parameters
		/// with the same name would make ToDictionary throw.
		/// </summary>
		private void SetupServiceEditor()
		{
			if (!IsPostBack)
			{
				SelleZo.Sequence.Web.UI.EntityDataSource ds = this.GetElementComponent() as SelleZo.Sequence.Web.UI.EntityDataSource;
				SelleZo.Sequence.Web.UI.Design.EntityDataSourceDesigner designer = this.GetElementDesigner() as SelleZo.Sequence.Web.UI.Design.EntityDataSourceDesigner;
				IDictionary<string, Type> dic = null;
				if (designer.QueryParameters != null)
				{
					dic = designer.QueryParameters.Where<Sequence.Data.Modeling.EntityParameter>(p => p.Mask == Sequence.Data.Modeling.EntityParameterMask.In || p.Mask == Sequence.Data.Modeling.EntityParameterMask.InOut).
						ToDictionary(p => p.Name, t => t.ClrType);
				}
				var param = this.GetServiceEditorView();
				param.AvailableParameters = dic;

				for (int i = 0; i < ds.WhereParameters.Count; i++)
				{
					ICloneable clone = ds.WhereParameters[i];
					param.Parameters.Add((Parameter)clone.Clone());
				}
			}
		}

		/// <summary>
		/// First request: built from the view and the element designer. Postback in structured
		/// mode: built from the view alone. Postback in custom mode: returns null.
		/// </summary>
		private EntityDataSourceConfigureWhere MakeConfigureWhere(IEntityDataSourceConfigureWhereView whereView)
		{
			EntityDataSourceConfigureWhere configure = null;
			if (this.IsPostBack)
			{
				if (!this.IsWhereCustom)
				{
					configure = new EntityDataSourceConfigureWhere(whereView);
				}
			}
			else
			{
				SelleZo.Sequence.Web.UI.Design.EntityDataSourceDesigner designer = this.GetElementDesigner() as SelleZo.Sequence.Web.UI.Design.EntityDataSourceDesigner;
				configure = new EntityDataSourceConfigureWhere(whereView, designer);
			}
			return configure;
		}

		private IEntityDataSourceStatementView GetParametersExpressionView()
		{
			return this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("WhereMultiView").Views[1].FindControl<EntityDataSourceStatementEditor>("OrderByStatementEditor");
		}

		private ParametersList GetServiceEditorView()
		{
			return this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("WhereMultiView").Views[2].FindControl<ParametersList>("ParametersList");
		}

		private IEntityDataSourceConfigureWhereView GetWhereView()
		{
			return this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("WhereMultiView").Views[0].FindControl<WhereEditor>("WhereEditor");
		}

		/// <summary>
		/// Writes the structured editor's statement text and its parameters, replacing the existing
		/// WhereParameters; AutoGenerateWhereClause is left unchanged.
		/// </summary>
		private bool SaveWhereConfiguration(object context)
		{
			FormDesignSession session = (FormDesignSession)context;
			IEntityDataSourceConfigureWhereView view = this.GetWhereView();

			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			SelleZo.Sequence.Web.UI.EntityDataSource ds = (((((HtmlControlDesignerAdapter)((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(ElementId) as ControlDesignerAdapter)).Control) as SelleZo.Sequence.Web.UI.EntityDataSource);
			ds.Where = view.WhereStatement.ToString();
			ds.WhereParameters.Clear();
			for (int i = 0; i < view.WhereStatement.Parameters.Count; i++)
			{
				ds.WhereParameters.Add(view.WhereStatement.Parameters[i]);
			}
			return true;
		}

		/// <summary>
		/// Resolves the control through the session's designer host so the writes land in the
		/// transaction's instance. It copies the statement, the auto-generate flag and the
		/// parameters.
		/// </summary>
		private bool SaveWhereExpression(object context)
		{
			FormDesignSession session = (FormDesignSession)context;

			IEntityDataSourceStatementView view = this.GetParametersExpressionView();
			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			SelleZo.Sequence.Web.UI.EntityDataSource ds = (((((HtmlControlDesignerAdapter)((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(ElementId) as ControlDesignerAdapter)).Control) as SelleZo.Sequence.Web.UI.EntityDataSource);
			ds.Where = view.Statement;

			ds.AutoGenerateWhereClause = view.AutoGen;
			ds.WhereParameters.Clear();
			for (int i = 0; i < view.Parameters.Count; i++)
			{
				ds.WhereParameters.Add(view.Parameters[i]);
			}
			return true;
		}

		/// <summary>
		/// Service sources keep their Where text; only the parameter collection is replaced with
		/// the list editor's entries.
		/// </summary>
		private bool SaveServiceEditor(object context)
		{
			FormDesignSession session = (FormDesignSession)context;

			ParametersList editor = this.GetServiceEditorView();
			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			SelleZo.Sequence.Web.UI.EntityDataSource ds = (((((HtmlControlDesignerAdapter)((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(ElementId) as ControlDesignerAdapter)).Control) as SelleZo.Sequence.Web.UI.EntityDataSource);
			ds.WhereParameters.Clear();
			for (int i = 0; i < editor.Parameters.Count; i++)
			{
				ds.WhereParameters.Add(editor.Parameters[i]);
			}
			return true;
		}
	}
}
