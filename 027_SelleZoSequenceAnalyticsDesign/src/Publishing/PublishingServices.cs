// Stand-ins for the publishing layer the designer calls (SelleZo.Sequence.Analytics.Publishing):
// deploying a dashboard's reports to a report server (SSRS) and publishing a web part page to a
// SharePoint site go through those servers' web services, which can't be had here. The publish
// wizards and the layout page call this layer.
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Analytics.Design;

namespace SelleZo.Sequence.Analytics.Publishing
{
	/// <summary>A page layout a dashboard's visuals are published into: one web part zone per visual.</summary>
	public class LayoutTemplateBuilder
	{
		public Guid Id { get; set; }

		public string DisplayName { get; set; }

		public string Description { get; set; }

		public string LargeIconPath { get; set; }

		public string DescriptionIconPath { get; set; }

		public int Zones { get; set; }
	}

	/// <summary>The page layouts the SharePoint publishing offers; the publishing layer registers them.</summary>
	public sealed class LayoutTemplateBuilderManager
	{
		private static readonly LayoutTemplateBuilderManager instance = new LayoutTemplateBuilderManager();
		private readonly List<LayoutTemplateBuilder> builders = new List<LayoutTemplateBuilder>();

		public static LayoutTemplateBuilderManager Instance
		{
			get { return instance; }
		}

		public void Register(LayoutTemplateBuilder builder)
		{
			lock (builders)
			{
				builders.Add(builder);
			}
		}

		public IEnumerable<LayoutTemplateBuilder> GetLayoutTemplateBuilders()
		{
			lock (builders)
			{
				return builders.ToArray();
			}
		}
	}

	/// <summary>Publishes a dashboard's visuals as a web part page of a SharePoint site.</summary>
	public static class Publish
	{
		public static void PublishPage(SharepointConnectionDefinition sharepointConnection, SsrsConnectionDefinition ssrsConnection,
			Dashboard dashboard, List<Visual> visuals, string pageName, Guid templateId, string dimensionsLocation, bool overwriteExistingPage)
		{
			throw new NotSupportedException(string.Format("The SharePoint site {0} can't be reached from this installation: it has no SharePoint publishing.",
				sharepointConnection == null ? null : sharepointConnection.Url));
		}
	}

	/// <summary>Deploys a dashboard's reports to a report server.</summary>
	public static class Deploy
	{
		public static void DeployDashboard(SsrsConnectionDefinition ssrsConnection, Dashboard dashboard)
		{
			throw new NotSupportedException(string.Format("The report server {0} can't be reached from this installation: it has no report server deployment.",
				ssrsConnection == null ? null : ssrsConnection.Url));
		}
	}
}
