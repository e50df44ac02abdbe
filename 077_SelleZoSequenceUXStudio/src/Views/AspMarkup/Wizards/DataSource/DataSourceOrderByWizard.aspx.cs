/*
 * Code-behind for a dialog that edits the sort clause of an EntityDataSource element, in one of
 * two modes: a three-clause picker (view 0 of OrderByMultiView) or a free-text statement editor
 * (view 1). On the first request, OnLoad builds an EntityDataSourceConfigureOrderBy from the
 * control's current values and field list, which this page supplies through
 * IEntityDataSourceWrapper. It also decides once which mode to show. OnPreRenderComplete then
 * saves the picker state in ViewState, so that postbacks rebuild from that state instead of from
 * the control. Finish writes the active mode's values back inside a designer transaction, and both
 * Finish and Cancel answer with a script that closes the dialog.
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
using SelleZo.Sequence.Web.UI.Design;
using System.ComponentModel.Design;
using SelleZo.Sequence.Web.UI;
using System.ComponentModel;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
	public partial class DataSourceOrderByWizard : FormElementDesignSurfacePage, IEntityDataSourceWrapper
	{
		/// <summary>
		/// Cached by LoadEntityDataSource together with designer; both stay null until the first
		/// successful load.
		/// </summary>
		private EntityDataSource dataSource;

		private EntityDataSourceDesigner designer;

		/// <summary>
		/// Null on postbacks in custom mode, because MakeConfigureOrderBy builds no picker
		/// presenter then.
		/// </summary>
		private EntityDataSourceConfigureOrderBy configureOrderBy;

		public override WebDesignerWindowType WindowType
		{
			get { return WebDesignerWindowType.Toolbox; }
		}

		/// <summary>
		/// Guards the one-time mode decision in OnLoad; once true, the mode is taken only from
		/// IsOrderByCustom or the advanced-mode link.
		/// </summary>
		private bool IsOrderByCustomSet
		{
			get
			{
				return this.ViewState.Get<bool>("isOrderByCustomSet", false);
			}
			set
			{
				this.ViewState.Set<bool>("isOrderByCustomSet", value);
			}
		}

		private bool IsOrderByCustom
		{
			get
			{
				return this.ViewState.Get<bool>("isOrderByCustom");
			}
			set
			{
				this.ViewState.Set<bool>("isOrderByCustom", value);
			}
		}

		/// <summary>
		/// Loads lazily on every access. If the element has no ControlDesignerAdapter, this returns
		/// null and the next access tries again.
		/// </summary>
		private EntityDataSourceDesigner EntityDataSourceDesigner
		{
			get
			{
				this.LoadEntityDataSource();
				return designer;
			}
		}

		/// <summary>
		/// Picker state captured after the first render. Postbacks in picker mode rebuild the
		/// presenter from it, and the Finish handler reads the selected fields from it.
		/// </summary>
		private EntityDataSourceConfigureOrderByState OrderByState
		{
			get
			{
				return this.ViewState.Get<EntityDataSourceConfigureOrderByState>("orderByState");
			}
			set
			{
				this.ViewState.Set<EntityDataSourceConfigureOrderByState>("orderByState", value);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			IEntityDataSourceConfigureOrderByView view = this.GetOrderByViewFromPage();

			// Must run before the mode check below, because the first-request branch calls
			// SelectTable and LoadState on this presenter.
			this.configureOrderBy = MakeConfigureOrderBy(view, this);

			if (!this.IsOrderByCustomSet)
			{
				this.IsOrderByCustomSet = true;
				this.configureOrderBy.SelectTable();
				// When LoadState returns false, the existing sort clause is shown in the free-text
				// editor instead of the picker.
				this.IsOrderByCustom = !this.configureOrderBy.LoadState();
			}

			if (this.IsOrderByCustom)
			{
				this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("OrderByMultiView").ActiveViewIndex = 1;
				if (!IsPostBack)
				{
					// Only the first request fills the editor from the designer; on postbacks the
					// editor keeps its own ViewState.
					this.SetupStatementEditor(null);
				}
			}

			base.OnLoad(e);
		}

		protected void OnAdvancedModeClick(object sender, EventArgs e)
		{
			this.IsOrderByCustom = true;
			this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("OrderByMultiView").ActiveViewIndex = 1;
			// Carries the picker's current selection into the text editor so no work is lost. The
			// picker state is then dropped, since picker mode cannot be re-entered.
			this.SetupStatementEditor(OrderByState.SelectedOrderByFields.ToString());
			this.OrderByState = null;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.IsOrderByCustom)
			{
				this.DataSourceWizardForm.ActivePage.FindControl<LinkButton>("AdvancedModeLinkButton").Visible = false;
			}
		}

		protected override void OnPreRenderComplete(EventArgs e)
		{
			base.OnPreRenderComplete(e);

			if (!IsPostBack)
			{
				// Runs after every load and event handler on the first request, so the saved state
				// reflects the final picker setup before it goes to ViewState.
				this.OrderByState = configureOrderBy.GetState();
			}
		}

		protected void OnWizardFinishClick(object sender, EventArgs e)
		{
			using (FormDesignSession session = this.CreateElementWriteSession())
			{
				TransactedChangeCallback callback = null;
				if (this.IsOrderByCustom == false)
				{
					callback = new TransactedChangeCallback(this.SaveOrderByConfiguration);
				}
				else
				{
					callback = new TransactedChangeCallback(this.SaveOrderByStatement);
				}
				// The chosen callback runs inside a named designer transaction on the element's
				// component, with the session passed as its context.
				ControlDesigner.InvokeTransactedChange(((FormElementDesigner)(session.ElementDesigner as ControlDesignerAdapter)).Component, callback, session, @"SaveOrderBy");
				this.WriteResponse();
			}
		}

		protected void OnWizardCancelButtonClick(object sender, EventArgs e)
		{
			this.WriteResponse();
		}

		/// <summary>
		/// Resolves the control again through the session's designer host instead of the cached
		/// field, so the writes go to the instance owned by this write session. The parameter
		/// collection is replaced, not merged.
		/// </summary>
		private bool SaveOrderByStatement(object context)
		{
			FormDesignSession session = (FormDesignSession)context;

			IEntityDataSourceStatementView view = this.GetStatementEditorView();
			IDesignerHost host = (IDesignerHost)session.GetService(typeof(IDesignerHost));
			EntityDataSource ds = (((((HtmlControlDesignerAdapter)((FormDocumentDesigner)host.GetDesigner(host.RootComponent)).GetElementDesigner(ElementId) as ControlDesignerAdapter)).Control) as EntityDataSource);

			ds.OrderBy = view.Statement;

			ds.AutoGenerateOrderByClause = view.AutoGen;
			ds.OrderByParameters.Clear();
			foreach (Parameter p in view.Parameters)
			{
				ds.OrderByParameters.Add(p);
			}

			return true;
		}

		/// <summary>
		/// Writes through the designer rather than the control, and sets only OrderBy. The
		/// auto-generate flag and parameters are left as they are.
		/// </summary>
		private bool SaveOrderByConfiguration(object context)
		{
			this.EntityDataSourceDesigner.OrderBy = (this.OrderByState.SelectedOrderByFields.ToString());
			return true;
		}

		/// <summary>
		/// Sends a minimal page whose script sets window.returnValue to [true] and asks the top
		/// window to close this dialog. Response.End stops the rest of the page pipeline, so
		/// nothing else is rendered.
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
		/// Opens a read session only for the first load; the designer and control references are
		/// kept for later calls in the same request.
		/// </summary>
		private void LoadEntityDataSource()
		{
			if (dataSource == null)
			{
				using (FormDesignSession session = this.CreateElementReadSession())
				{
					var adapter = (session.ElementDesigner as ControlDesignerAdapter);
					if (adapter == null)
						return;

					designer = ((adapter as HtmlControlDesignerAdapter).ControlDesigner as EntityDataSourceDesigner);
					dataSource = ((adapter as HtmlControlDesignerAdapter).Control as EntityDataSource);
				}
			}
		}

		/// <summary>
		/// First request: built from the control's live state and schema fields. Postback in picker
		/// mode: rebuilt from the state saved in ViewState. Postback in custom mode: returns null.
		/// </summary>
		private EntityDataSourceConfigureOrderBy MakeConfigureOrderBy(IEntityDataSourceConfigureOrderByView view, IEntityDataSourceWrapper wrapper)
		{
			EntityDataSourceConfigureOrderBy result = null;
			if (this.IsPostBack)
			{
				if (!this.IsOrderByCustom)
				{
					result = new EntityDataSourceConfigureOrderBy(view, this.OrderByState);
				}
			}
			else
			{
				result = new EntityDataSourceConfigureOrderBy(wrapper.GetState(), view, wrapper.GetFields());
			}
			return result;
		}

		private IEntityDataSourceConfigureOrderByView GetOrderByViewFromPage()
		{
			return this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("OrderByMultiView").Views[0].FindControl<OrderByEditor>("OrderByEditor");
		}

		private IEntityDataSourceStatementView GetStatementEditorView()
		{
			return this.DataSourceWizardForm.ActivePage.FindControl<MultiView>("OrderByMultiView").Views[1].FindControl<EntityDataSourceStatementEditor>("OrderByStatementEditor");
		}

		/// <summary>
		/// Passing null loads the designer's saved OrderBy. Parameters are cloned, so edits in the
		/// dialog do not reach the designer's collection until Finish.
		/// </summary>
		private void SetupStatementEditor(string orderByExpression)
		{
			IEntityDataSourceStatementView view = this.GetStatementEditorView();
			view.AutoGen = this.EntityDataSourceDesigner.AutoGenerateOrderByClause;
			view.Statement = (orderByExpression ?? this.EntityDataSourceDesigner.OrderBy);

			foreach (Parameter p in this.EntityDataSourceDesigner.OrderByParameters)
			{
				view.Parameters.Add((Parameter)((ICloneable)p).Clone());
			}
		}

		/// <summary>
		/// Snapshot of the control's current sort settings; parameters are cloned so the presenter
		/// cannot change the live collection.
		/// </summary>
		EntityDataSourceOrderByState IEntityDataSourceWrapper.GetState()
		{
			this.LoadEntityDataSource();
			EntityDataSourceOrderByState state = new EntityDataSourceOrderByState();
			state.AutoGeneratedOrderByClause = this.dataSource.AutoGenerateOrderByClause;
			state.OrderBy = this.dataSource.OrderBy;
			foreach (var p in this.dataSource.OrderByParameters)
			{
				state.OrderByParameters.Add((Parameter)((ICloneable)p).Clone());
			}

			return state;
		}

		/// <summary>
		/// Field list of the designer view requested with an empty name, cast to the schema
		/// interface the picker expects.
		/// </summary>
		IList<IEntityDataSourceFieldSchema> IEntityDataSourceWrapper.GetFields()
		{
			return
				this.EntityDataSourceDesigner.GetView(string.Empty).Schema.GetFields().Cast<IEntityDataSourceFieldSchema>().ToList();
		}
	}
}
