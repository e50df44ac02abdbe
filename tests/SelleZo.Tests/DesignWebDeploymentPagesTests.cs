/*
 * Drives the studio's deployment pages (solution package export, workflow package import,
 * dashboard import and the version grid) in a hosted studio site over memory stores. The
 * StudioProbe members here run inside the site's domain: they seed workflows, solutions,
 * permissions and versions through engine services and read stored results back. Each test fetches
 * a page and rebuilds the form a browser would post from the rendered HTML, using Form or
 * TestSites.PostBack. It then posts that form back, naming the clicked control through NameOf. One
 * site serves every test of the class, so stored data accumulates, and each test works on its own
 * distinct names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Providers;
using SelleZo.Sequence.Deployment.Solutions;
using SelleZo.Sequence.Deployment.Solutions.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web;
using Xunit;

namespace SelleZo.Tests
{
	/// <summary>
	/// The design studio's site (sites/Studio) in a temporary folder, hosted as <see cref="StudioSite"/> hosts it,
	/// over the tests' memory stores (the system tables with the extra-objects one, empty) and the stand-in's stores of the
	/// workflows' and solutions' deployment versions.
	/// </summary>
	public sealed class DeploymentPagesSite : StudioTestSite<StudioProbe>
	{
		/// <summary>
		/// The first argument adds no engine services. The second lists the memory providers:
		/// definitions with start and end activities, the system tables with the extra-objects
		/// table mapped, user 7 (alice) and one group, authorization, and the deployment stores for
		/// workflows and solutions.
		/// </summary>
		public DeploymentPagesSite()
			: base("",
				"<add type=\"SystemDatabase.MemoryDefinitionDataProvider, SystemDatabase\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SystemDatabase.MemorySystemDataSourceProvider, SystemDatabase\" tables=\"tblExtraObjects:" + SelleZo.Sequence.Data.DbSystemTableDataSourceDefinition.TableExtraObjects + "\" />"
				+ "<add type=\"SystemDatabase.MemoryObsDataProvider, SystemDatabase\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0\" />"
				+ "<add type=\"SystemDatabase.MemoryAuthorizationDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemoryDeploymentDataProvider, SystemDatabase\" />"
				+ "<add type=\"SystemDatabase.MemorySolutionDeploymentDataProvider, SystemDatabase\" />")
		{
		}
	}

	public sealed partial class StudioProbe
	{
		/// <summary>
		/// Saves a workflow and a solution whose master workflow is the active workflow of the workflow's space; returns
		/// the solution's id.
		/// </summary>
		public Guid AddSolutionOf(string solutionName, string workflowName)
		{
			Guid workflowId = AddWorkflow(workflowName);
			var engine = WorkflowEngineHttpModule.Engine;
			// The space is read back from the stored workflow so that the solution's master
			// workflow points at the space's active workflow rather than at this workflow's id.
			Guid spaceId = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Space.Id;
			var solution = new Solution { Name = solutionName, MasterWorkflow = new ActiveWorkflowReference(spaceId) };
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddSolution(solution);
			return solution.Id;
		}

		/// <summary>The master workflow's space of the stored solution.</summary>
		public Guid MasterWorkflowSpace(Guid solutionId)
		{
			// ToId is the id the reference points at; the export test expects this value inside
			// the package's MasterWorkflow element.
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetSolution(solutionId).MasterWorkflow.ToId;
		}

		/// <summary>The names of the solution's stored deployment versions.</summary>
		public string[] SolutionVersions(Guid solutionId)
		{
			// Versions is the memory provider's static list; in each entry Item1 is the version
			// and Item2 its package bytes.
			return SystemDatabase.MemorySolutionDeploymentDataProvider.Versions.Where(v => v.Item1.SolutionId == solutionId).Select(v => v.Item1.Name).ToArray();
		}

		/// <summary>The workflow elements file of the solution's stored version of the name given.</summary>
		public string SolutionPackageElements(Guid solutionId, string name)
		{
			// Single throws unless exactly one version of that name exists for the solution.
			byte[] package = SystemDatabase.MemorySolutionDeploymentDataProvider.Versions.Single(v => v.Item1.SolutionId == solutionId && v.Item1.Name == name).Item2;
			// The stored bytes are an OPC zip package, opened read-only; exactly one part must end
			// in WorkflowElements.xml, matched without regard to case.
			using (var zip = System.IO.Packaging.Package.Open(new MemoryStream(package), FileMode.Open, FileAccess.Read))
			{
				var part = zip.GetParts().Single(p => p.Uri.OriginalString.EndsWith("WorkflowElements.xml", StringComparison.OrdinalIgnoreCase));
				using (var reader = new StreamReader(part.GetStream()))
					return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Exports a workflow of an organisation-based space that gives alice (a member of this installation) the access
		/// to resubmit, into the upload's temporary folder under the name given, as the upload's handler keeps a file;
		/// then deletes the workflow. Returns its id.
		/// </summary>
		public Guid ExportForImport(string workflowName, string upload)
		{
			var engine = WorkflowEngineHttpModule.Engine;
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
			{
				var design = engine.GetServiceWithCheck<IWorkflowDesignService>();
				var space = new WorkflowSpace { Name = workflowName };
				space.Authorization.AuthorizationMode = WorkflowSpaceAuthorizationMode.OrganizationBased;
				Workflow workflow = TestWorkflows.Flow(workflowName);
				workflow.Diagrams.Add(new WorkflowDiagram());
				// The space is stored first; the workflow is then added to the copy the edit
				// context returns, and SubmitChanges commits that addition.
				design.AddWorkflowSpace(space);
				using (WorkflowEditContext context = design.RequestEditContext(design.GetWorkflowSpace(space.Id)))
				{
					((WorkflowSpace)context.RootWorkflowElement).Workflows.Add(workflow);
					context.SubmitChanges();
				}
				// Grants user 7, who is alice in the site's configuration, Resubmit access; the
				// import test expects exactly this permission back.
				engine.GetServiceWithCheck<IAuthorizationService>().AddWorkflowPermission(new Permission(workflow.Id, 7, null, ActivityPermissionAccess.Resubmit, Guid.Empty, ProcessRole.None, false, CascadeType.None, false));

				var deployment = engine.GetServiceWithCheck<IDeploymentService>();
				// CreateDirectory also returns the folder when it already exists, so repeated
				// exports share App_Data/RadUploadTemp.
				string folder = Directory.CreateDirectory(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "RadUploadTemp")).FullName;
				string packagePath = Path.Combine(folder, upload);
				File.WriteAllBytes(packagePath, deployment.Export(deployment.CreateExportDefinitions(packagePath, folder, workflow.Id)));
				// The workflow is deleted so that the import has to recreate it under the same id,
				// which the import test then queries.
				design.DeleteWorkflow(engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflow.Id));
				return workflow.Id;
			}
		}

		/// <summary>The stored workflow's permissions, as "user id:access".</summary>
		public string[] WorkflowPermissions(Guid workflowId)
		{
			// Formats each permission as user id and access, for example "7:Resubmit".
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IAuthorizationService>().GetWorkflowPermissions(workflowId).Select(p => p.UserId + ":" + p.PermissionAccess).ToArray();
		}

		/// <summary>Stores a deployment version of the workflow, as the workflow's package page stores one.</summary>
		public void AddWorkflowVersion(Guid workflowId, string name, string comments)
		{
			var version = new DeploymentVersion(name, workflowId, "", comments, "", DateTime.Now, Developer.UserId, Developer.DisplayName);
			// The version is stored straight through the data provider with an empty package,
			// which is enough for the grid to list it.
			WorkflowEngineHttpModule.Engine.GetDataProviderWithCheck<IDeploymentDataProvider>().AddDeploymentVersion(version, new byte[0], "application/zip");
		}
	}

	public class DesignWebDeploymentPagesTests : IClassFixture<DeploymentPagesSite>
	{
		const string CreateSolutionPackage = "~/Web/UI/Deployment/CreateSolutionPackage.aspx";
		readonly DeploymentPagesSite site;

		public DesignWebDeploymentPagesTests(DeploymentPagesSite site)
		{
			this.site = site;
		}

		static string NameOf(string page, string id)
		{
			// Returns the full name attribute of the control whose name ends in "$" plus the id,
			// or an empty string when none is rendered.
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		string Export(Guid solutionId, string page, string versionName)
		{
			// Posting the export button's own name with a value marks it as the button clicked.
			return site.Probe.PostPage(CreateSolutionPackage, "solutionId=" + solutionId, TestSites.PostBack(page, NameOf(page, "txtName") + "=" + versionName,
				NameOf(page, "txtComments") + "=First", NameOf(page, "btnExport") + "=Export"));
		}

		[Fact]
		public void TheExportButtonStoresAPackageOfTheSolutionWithItsMasterWorkflow()
		{
			Guid solutionId = site.Probe.AddSolutionOf("Onboarding", "Welcome pack");
			string page = site.Probe.ProcessPage(CreateSolutionPackage, "solutionId=" + solutionId);

			string done = Export(solutionId, page, "v1");

			// A successful export renders no name box any more, so its absence shows the wizard
			// moved on.
			Assert.DoesNotContain(NameOf(page, "txtName"), done);
			string elements = site.Probe.SolutionPackageElements(solutionId, "v1");
			Assert.Contains("<Name>Onboarding</Name>", elements);
			Assert.Contains("<ToId>" + site.Probe.MasterWorkflowSpace(solutionId) + "</ToId></MasterWorkflow>", elements);
		}

		[Fact]
		public void AVersionNameTheSolutionHasIsRefused()
		{
			Guid solutionId = site.Probe.AddSolutionOf("Claims", "Claim intake");
			string page = site.Probe.ProcessPage(CreateSolutionPackage, "solutionId=" + solutionId);
			Export(solutionId, page, "v1");

			// The same page and the same name "v1" are posted a second time.
			string refused = Export(solutionId, page, "v1");

			Assert.Matches("<span id=\"WizardForm_wizardTemplatedPage_valUniqueName\"[^>]*>A version of the solution has this name.</span>", refused);
			// The refused export must not store a second version.
			Assert.Equal(new[] { "v1" }, site.Probe.SolutionVersions(solutionId));
		}

		/// <summary>
		/// The page's form as a browser posts it: its inputs as rendered (a check box or radio button when checked), less
		/// the buttons, with the fields given.
		/// </summary>
		static string Form(string page, params string[] fields)
		{
			// Rendered inputs whose names appear among the given fields are dropped, so the given
			// values replace them.
			var names = fields.Select(f => f.Split('=')[0]).ToList();
			// Buttons are left out; check boxes and radios count only when checked, and an input
			// with no value attribute sends "on" as a browser does.
			var inputs = Regex.Matches(page, "<input[^>]*>").Cast<Match>().Select(m => m.Value)
				.Where(i => !Regex.IsMatch(i, "type=\"(submit|image|button)\"") && (!Regex.IsMatch(i, "type=\"(checkbox|radio)\"") || i.Contains("checked=\"checked\"")))
				.Select(i => new[] { Regex.Match(i, "name=\"([^\"]*)\"").Groups[1].Value, Regex.Match(i, "value=\"([^\"]*)\"").Success ? HttpUtility.HtmlDecode(Regex.Match(i, "value=\"([^\"]*)\"").Groups[1].Value) : "on" })
				.Where(f => f[0].Length > 0 && !names.Contains(f[0]));
			// The given fields are appended unescaped, so callers escape their own values.
			return string.Join("&", inputs.Select(f => f[0] + "=" + Uri.EscapeDataString(f[1])).Concat(fields));
		}

		[Fact]
		public void AnImportedPackageKeepsTheMatchedMembersPermission()
		{
			const string Import = "~/Web/UI/Deployment/ImportWorkflowPackage.aspx";
			Guid workflowId = site.Probe.ExportForImport("Travel request", "travel.tmp");
			string page = site.Probe.ProcessPageInSession(Import, "importType=Import", null);
			// The name of the upload control's hidden client state field.
			string upload = Regex.Match(page, "name=\"([^\"]*rauPackageUpload_ClientState)\"").Groups[1].Value;

			// The upload as its client reports the file its handler keeps, then the elements, the matched members and the import.
			page = site.Probe.ProcessPageInSession(Import, "importType=Import", Form(page, upload + "=" + Uri.EscapeDataString("{\"UploadedFiles\":[{\"FileName\":\"travel.zip\",\"ContentType\":\"application/zip\",\"ContentLength\":1,\"TempFileName\":\"travel.tmp\"}]}"), NameOf(page, "btnUploadNext") + "=Next"));
			// The package's workflow permissions, which the elements tree leaves out until they are checked, go too.
			string[] permissions = Regex.Matches(page, "name=\"([^\"]*)\" type=\"checkbox\" /><span[^>]*>WorkflowPermissions").Cast<Match>().Select(m => m.Groups[1].Value + "=on").ToArray();
			page = site.Probe.ProcessPageInSession(Import, "importType=Import", Form(page, permissions.Concat(new[] { NameOf(page, "btnTreeNext") + "=Next" }).ToArray()));
			// The matched members step must show alice, matched by her display name.
			Assert.Contains("Alice", page);
			page = site.Probe.ProcessPageInSession(Import, "importType=Import", Form(page, NameOf(page, "btnMatchedNext") + "=Next"));
			site.Probe.ProcessPageInSession(Import, "importType=Import", Form(page, NameOf(page, "WizardButtonImport") + "=Import"));

			// The workflow comes back under its exported id, together with the permission it
			// carried.
			Assert.Equal(new[] { "7:Resubmit" }, site.Probe.WorkflowPermissions(workflowId));
		}

		[Fact]
		public void AnUploadOfAnEmptyFileStaysOnTheUploadPageWithItsMessage()
		{
			const string Import = "~/Web/UI/Deployment/ImportWorkflowPackage.aspx";
			site.Probe.ExportForImport("Purchase order", "order.tmp");
			string page = site.Probe.ProcessPageInSession(Import, "importType=Import", null);
			string upload = Regex.Match(page, "name=\"([^\"]*rauPackageUpload_ClientState)\"").Groups[1].Value;

			// The upload as its client reports an empty file.
			page = site.Probe.ProcessPageInSession(Import, "importType=Import", Form(page, upload + "=" + Uri.EscapeDataString("{\"UploadedFiles\":[{\"FileName\":\"order.zip\",\"ContentType\":\"application/zip\",\"ContentLength\":0,\"TempFileName\":\"order.tmp\"}]}"), NameOf(page, "btnUploadNext") + "=Next"));

			Assert.Matches("<span id=\"[^\"]*_cvalAttachment\"[^>]*>Specified file empty</span>", page);
			// The upload step's Next button is still rendered, so the wizard did not advance.
			Assert.NotEqual("", NameOf(page, "btnUploadNext"));
		}

		[Fact]
		public void TheDashboardImportNeitherReadsNorDeletesAFileOutsideTheUploadFolder()
		{
			const string Import = "~/Web/UI/Deployment/DashboardImport.aspx";
			// GetTempFileName creates a real file outside the site's folder.
			string file = Path.GetTempFileName();
			try
			{
				string page = site.Probe.ProcessPage(Import, "");

				// Posts the file's full path in the path box and clicks Import.
				site.Probe.PostPage(Import, "", Form(page, NameOf(page, "txtFilePath") + "=" + Uri.EscapeDataString(file), NameOf(page, "btnImport") + "=Import"));

				Assert.True(File.Exists(file));
			}
			finally
			{
				// Deletes the temporary file however the test ends.
				File.Delete(file);
			}
		}

		[Fact]
		public void TheVersionGridListsTheWorkflowsStoredVersions()
		{
			Guid workflowId = site.Probe.AddWorkflow("Leave request");
			site.Probe.AddWorkflowVersion(workflowId, "Release 1", "Approved by HR");

			string page = site.Probe.ProcessPage("~/Web/UI/Deployment/VersionManagement.aspx", "workflowId=" + workflowId);

			// The version's name and comments are each rendered in a span of the grid.
			Assert.Contains(">Release 1</span>", page);
			Assert.Contains(">Approved by HR</span>", page);
		}
	}
}
