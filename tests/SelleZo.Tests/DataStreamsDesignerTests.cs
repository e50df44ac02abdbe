using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelleZo.Sequence;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Design;
using SelleZo.Sequence.DataStreams.Design.Contracts;
using SelleZo.Sequence.DataStreams.Design.Views.Visuals;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// An ASP.NET application domain like <see cref="DataStreamsDomain"/> whose engine also lists the data streams
	/// designer's engine service (035), over the same in-memory package store and the test's table of orders.
	/// </summary>
	public sealed class DataStreamsDesignerDomain : DataStreamsSite<DataStreamsDesignerProbe>
	{
		public DataStreamsDesignerDomain()
			: base("sz-streams-design-",
				"<add type=\"SelleZo.Sequence.Security.AuthorizationService, SelleZo.Sequence\" />"
				+ "<add type=\"SelleZo.Sequence.DataStreams.Design.DataStreamDesigntimeService, SelleZo.Sequence.DataStreams.Design\" />")
		{
		}
	}

	/// <summary>
	/// Runs inside <see cref="DataStreamsDesignerDomain"/>.
	/// </summary>
	public sealed class DataStreamsDesignerProbe : MarshalByRefObject, IDomainProbe
	{
		sealed class Developer : IUserInfo
		{
			public int UserId { get { return 7; } }
			public string UserName { get { return "alice"; } }
			public string Domain { get { return null; } }
			public string DisplayName { get { return UserName; } }
			public string FirstName { get { return null; } }
			public string LastName { get { return null; } }
			public string Email { get { return null; } }
			public string DateFormat { get { return null; } }
			public bool IsActive { get { return true; } }
			public Guid CalendarId { get { return Guid.Empty; } }
			public CultureInfo Culture { get { return CultureInfo.InvariantCulture; } }
			public TimeZoneInfo TimeZone { get { return TimeZoneInfo.Utc; } }
			public bool Ltr { get { return true; } }
			public bool IsAdministrator { get { return false; } }
			public bool IsDeveloper { get { return true; } }
		}

		/// <summary>
		/// Saves the orders data stream through the design service (as DataStreamsProbe does), then, in a
		/// new engine, lists the data streams and opens the stored stream in a designer session of the
		/// designer's engine service (an edit context on it). Returns the names listed and the session's
		/// data views.
		/// </summary>
		public string[] SaveListAndOpen()
		{
			Guid[] ids = new DataStreamsProbe().DefineOrdersStream();

			System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Default.aspx", "", new StringWriter()));
			var runtime = new WorkflowRuntime();
			IWorkflowEngine engine = runtime.Run(typeof(WorkflowEngine));
			try
			{
				var user = new Developer();
				using (SecurityManager.CreateContext(new AuthenticatedUser(user, user, null)))
				{
					string listed = string.Join(",", engine.GetServiceWithCheck<IDataStreamDefinitionService>().DataStreams.Select(s => s.Name));

					string sessionKey = ids[0].ToString("N");
					var designtime = engine.GetServiceWithCheck<IDataStreamDesigntimeService>();
					IDataStreamDesignerSession session = designtime.GetOrCreateDesignerSession(() => sessionKey, ids[0]);
					Assert.Equal(ids[0], session.DataStream.Id);

					return new[] { listed, string.Join(",", session.DataStream.DataViews.Select(v => v.Name)) };
				}
			}
			finally
			{
				runtime.Shutdown();
			}
		}

		public void Unload()
		{
			System.Web.HttpRuntime.UnloadAppDomain();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	public class DataStreamsDesignerTests : IClassFixture<DataStreamsDesignerDomain>
	{
		readonly DataStreamsDesignerProbe probe;

		public DataStreamsDesignerTests(DataStreamsDesignerDomain domain)
		{
			probe = domain.Probe;
		}

		[Fact]
		public void SavedDataStreamIsListedAndOpensInADesignerSession()
		{
			string[] result = probe.SaveListAndOpen();

			Assert.Equal("Sales", result[0]);
			Assert.Equal("LargeOrders", result[1]);
		}

		[Fact]
		public void FilterRowsSaveAsTheWhereClauseTheyAreReadBackFrom()
		{
			// What the table filters editor saves for two rows (Amount >= a dashboard filter's value, Customer ==
			// an expression), in the order its SaveTo binds them, and reads again when the visual is opened.
			var editor = new VisualTableFiltersEditor();
			var view = new EntityModelDataView();
			var statement = new VisualWhereExpressionBuilder.VisualWhereStatement();
			editor.SetParameters<TableAssignmentBinder, ExpressionParameterBinder>(view, new System.Collections.Generic.List<ParameterFilterAssignment>
			{
				new ParameterFilterAssignment { Name = "p2", FieldName = "Customer", Operator = "EQ", SourceType = VisualSourceType.Expression, Value = "\"ACME\"", Use = true },
			}, statement);
			editor.SetParameters<TableAssignmentBinder, DashboardFilterParameterBinder>(view, new System.Collections.Generic.List<ParameterFilterAssignment>
			{
				new ParameterFilterAssignment { Name = "p1", FieldName = "Amount", Operator = "GE", SourceType = VisualSourceType.DashboardFilter, Value = "minAmount", Use = true },
			}, statement);
			view.Where = statement.ToString();

			Assert.Equal("Customer == @p2 && Amount >= @p1", view.Where);
			var read = new VisualWhereExpressionBuilder.VisualWhereStatement(view.Where, view.WhereParameters, null)
				.Select(t => t.GetParameterFilter(view.WhereParameters.Single(p => p.Name == t.ParameterName)))
				.ToList();
			Assert.Equal(new[] { "Customer", "Amount" }, read.Select(a => a.FieldName));
			Assert.Equal(new[] { "EQ", "GE" }, read.Select(a => a.Operator));
			Assert.Equal(new[] { "Expression", "DashboardFilter" }, read.Select(a => a.SourceType.ToString()));
			Assert.Equal(new[] { "\"ACME\"", "minAmount" }, read.Select(a => a.Value));
		}
	}
}
