using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
	/// over the tests' memory stores and the deployment versions store below.
	/// </summary>
	public sealed class DeploymentPagesSite : StudioTestSite<StudioProbe>
	{
		public DeploymentPagesSite()
			: base("",
				"<add type=\"SelleZo.Tests.Persistence.MemoryDefinitionDataProvider, SelleZo.Tests.Persistence\" activityTypes=\"" + TestEngines.ActivityTypes(typeof(StartEventActivity), typeof(EndEventActivity)) + "\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemorySystemDataSourceProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryObsDataProvider, SelleZo.Tests.Persistence\" users=\"7:alice:secret:Alice:Lee\" groups=\"1:Head office:0\" />"
				+ "<add type=\"SelleZo.Tests.Persistence.MemoryAuthorizationDataProvider, SelleZo.Tests.Persistence\" />"
				+ "<add type=\"" + typeof(MemoryDeploymentVersions).AssemblyQualifiedName + "\" />")
		{
		}
	}

	/// <summary>
	/// The tests' store of a workflow's and a solution's deployment versions, kept in memory: each version with its package.
	/// </summary>
	public sealed class MemoryDeploymentVersions : IDeploymentDataProvider, ISolutionDeploymentDataProvider
	{
		internal static readonly List<Tuple<DeploymentVersion, byte[]>> Workflows = new List<Tuple<DeploymentVersion, byte[]>>();
		internal static readonly List<Tuple<SolutionDeploymentVersion, byte[]>> Solutions = new List<Tuple<SolutionDeploymentVersion, byte[]>>();

		public void Initialize(NameValueCollection config) { }

		IEnumerable<DeploymentVersion> IDeploymentDataProvider.GetDeploymentVersions(Guid workflowId) { return Workflows.Select(v => v.Item1).Where(v => v.WorkflowId == workflowId).ToList(); }
		IEnumerable<SolutionDeploymentVersion> ISolutionDeploymentDataProvider.GetDeploymentVersions(Guid solutionId) { return Solutions.Select(v => v.Item1).Where(v => v.SolutionId == solutionId).ToList(); }
		public SolutionDeploymentVersion GetDeploymentVersion(string name, Guid solutionId) { return Solutions.Select(v => v.Item1).FirstOrDefault(v => v.SolutionId == solutionId && v.Name == name); }

		public void AddDeploymentVersion(DeploymentVersion version, byte[] package, string contentType)
		{
			version.Id = Workflows.Count + 1;
			Workflows.Add(Tuple.Create(version, package));
		}

		public void AddDeploymentVersion(SolutionDeploymentVersion version, byte[] package, string contentType)
		{
			version.Id = Solutions.Count + 1;
			Solutions.Add(Tuple.Create(version, package));
		}

		static Exception NotUsed() { return new NotSupportedException("not used by these tests"); }
		DeploymentVersion IDeploymentDataProvider.GetDeploymentVersion(int versionId, Guid workflowId) { throw NotUsed(); }
		SolutionDeploymentVersion ISolutionDeploymentDataProvider.GetDeploymentVersion(int versionId, Guid solutionId) { throw NotUsed(); }
		public void UpdateDeploymentVersion(int versionId, string comments, string remarks) { throw NotUsed(); }
		public void DeleteDeploymentVersion(int versionId) { throw NotUsed(); }
		public byte[] GetDeploymentVersionPackage(int versionId, out string contentType) { throw NotUsed(); }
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
			Guid spaceId = engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetWorkflow(workflowId).Space.Id;
			var solution = new Solution { Name = solutionName, MasterWorkflow = new ActiveWorkflowReference(spaceId) };
			using (SecurityManager.Impersonate(new AuthenticatedUser(Developer, Developer, null), true))
				engine.GetServiceWithCheck<IWorkflowDesignService>().AddSolution(solution);
			return solution.Id;
		}

		/// <summary>The master workflow's space of the stored solution.</summary>
		public Guid MasterWorkflowSpace(Guid solutionId)
		{
			return WorkflowEngineHttpModule.Engine.GetServiceWithCheck<IWorkflowDefinitionService>().GetSolution(solutionId).MasterWorkflow.ToId;
		}

		/// <summary>The names of the solution's stored deployment versions.</summary>
		public string[] SolutionVersions(Guid solutionId)
		{
			return MemoryDeploymentVersions.Solutions.Where(v => v.Item1.SolutionId == solutionId).Select(v => v.Item1.Name).ToArray();
		}

		/// <summary>The workflow elements file of the solution's stored version of the name given.</summary>
		public string SolutionPackageElements(Guid solutionId, string name)
		{
			byte[] package = MemoryDeploymentVersions.Solutions.Single(v => v.Item1.SolutionId == solutionId && v.Item1.Name == name).Item2;
			using (var zip = System.IO.Packaging.Package.Open(new MemoryStream(package), FileMode.Open, FileAccess.Read))
			{
				var part = zip.GetParts().Single(p => p.Uri.OriginalString.EndsWith("WorkflowElements.xml", StringComparison.OrdinalIgnoreCase));
				using (var reader = new StreamReader(part.GetStream()))
					return reader.ReadToEnd();
			}
		}

		/// <summary>Stores a deployment version of the workflow, as the workflow's package page stores one.</summary>
		public void AddWorkflowVersion(Guid workflowId, string name, string comments)
		{
			var version = new DeploymentVersion(name, workflowId, "", comments, "", DateTime.Now, Developer.UserId, Developer.DisplayName);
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
			return Regex.Match(page, "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		string Export(Guid solutionId, string page, string versionName)
		{
			return site.Probe.PostPage(CreateSolutionPackage, "solutionId=" + solutionId, TestSites.PostBack(page, NameOf(page, "txtName") + "=" + versionName,
				NameOf(page, "txtComments") + "=First", NameOf(page, "btnExport") + "=Export"));
		}

		[Fact]
		public void TheExportButtonStoresAPackageOfTheSolutionWithItsMasterWorkflow()
		{
			Guid solutionId = site.Probe.AddSolutionOf("Onboarding", "Welcome pack");
			string page = site.Probe.ProcessPage(CreateSolutionPackage, "solutionId=" + solutionId);

			string done = Export(solutionId, page, "v1");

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

			string refused = Export(solutionId, page, "v1");

			Assert.Matches("<span id=\"WizardForm_wizardTemplatedPage_valUniqueName\"[^>]*>A version of the solution has this name.</span>", refused);
			Assert.Equal(new[] { "v1" }, site.Probe.SolutionVersions(solutionId));
		}

		[Fact]
		public void TheVersionGridListsTheWorkflowsStoredVersions()
		{
			Guid workflowId = site.Probe.AddWorkflow("Leave request");
			site.Probe.AddWorkflowVersion(workflowId, "Release 1", "Approved by HR");

			string page = site.Probe.ProcessPage("~/Web/UI/Deployment/VersionManagement.aspx", "workflowId=" + workflowId);

			Assert.Contains(">Release 1</span>", page);
			Assert.Contains(">Approved by HR</span>", page);
		}
	}
}
