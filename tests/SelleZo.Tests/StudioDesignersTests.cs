using System.Text;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design parts' markup in the studio's site (<see cref="StudioSite"/>): the workflow designer's
	/// builder web service (028's WorkflowBuilderService.asmx under ~/Web/UI/AppStudio/).
	/// </summary>
	public class StudioDesignersTests : IClassFixture<StudioSite>
	{
		readonly StudioSite site;

		public StudioDesignersTests(StudioSite site)
		{
			this.site = site;
		}

		[Fact]
		public void WorkflowBuilderServiceAnswersItsScriptProxyWithoutASession()
		{
			Exchange js = site.Get("/Web/UI/AppStudio/WorkflowBuilderService.asmx/js", "alice:secret");
			string body = Encoding.UTF8.GetString(js.ResponseBody);

			Assert.True(js.Status == 200, js.Status + " " + body);
			Assert.DoesNotContain(js.ResponseHeaders, h => h.Value.Contains("ASP.NET_SessionId"));
			Assert.Contains("SelleZo.Sequence.AppStudio.WorkflowBuilderService", body);
			Assert.Contains("InvokeToolboxItem", body);
			Assert.Contains("QuickBindWorkflowElements", body);
			Assert.Contains("DiagramActivityElement", body);
		}
	}
}
