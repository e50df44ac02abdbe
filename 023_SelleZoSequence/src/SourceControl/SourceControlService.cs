using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Serialization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.SourceControl
{
	/// <summary>
	/// Keeps a workflow's elements (the workflow, its forms and activities) under source control in the
	/// engine's source control data provider: an element is checked out to one user at a time; a check-in
	/// by that user keeps the element's definition (as XML) as its next version and ends the check-out;
	/// an undo ends the check-out and keeps nothing; getting a version of a workflow puts the workflow
	/// kept with it back in the design service. Recursive calls take the element's forms and activities
	/// with it. A host lists it under sequence.engine/services.
	/// </summary>
	public class SourceControlService : WorkflowEngineService, ISourceControlService
	{
		private ISourceControlDataProvider Provider
		{
			get { return Engine.GetDataProviderWithCheck<ISourceControlDataProvider>(); }
		}

		public void CheckOut(WorkflowElement workflowElement, int userId, bool recursive)
		{
			foreach (WorkflowElement element in Elements(workflowElement, recursive))
			{
				int owner = Provider.GetCheckedOutByUserId(WorkflowId(element), ElementId(element));
				if (owner != 0 && owner != userId)
					throw new InvalidOperationException(string.Format("'{0}' is checked out by another user.", element));
			}
			foreach (WorkflowElement element in Elements(workflowElement, recursive))
				Provider.SetCheckedOutByUserId(WorkflowId(element), ElementId(element), userId);
		}

		public void CheckIn(WorkflowElement workflowElement, int userId, string labelName, string labelDescription, bool recursive)
		{
			if (Provider.GetCheckedOutByUserId(WorkflowId(workflowElement), ElementId(workflowElement)) != userId)
				throw new InvalidOperationException(string.Format("'{0}' is not checked out to this user.", workflowElement));

			IUserInfo user = Engine.GetServiceWithCheck<IObsService>().GetUserByUserId(userId);
			foreach (WorkflowElement element in Elements(workflowElement, recursive))
			{
				Guid workflowId = WorkflowId(element), elementId = ElementId(element);
				if (Provider.GetCheckedOutByUserId(workflowId, elementId) != userId)
					continue;

				var version = new SourceControlVersion
				{
					LabelName = labelName,
					Description = labelDescription,
					CheckInDate = Engine.GetEngineTime(),
					UserDisplayName = user == null ? null : user.DisplayName
				};
				Provider.AddVersion(workflowId, elementId, version, Serialize(element));
				Provider.SetCheckedOutByUserId(workflowId, elementId, 0);
			}
		}

		public void UndoCheckOut(WorkflowElement workflowElement, int userId, bool recursive)
		{
			foreach (WorkflowElement element in Elements(workflowElement, recursive))
			{
				if (Provider.GetCheckedOutByUserId(WorkflowId(element), ElementId(element)) == userId)
					Provider.SetCheckedOutByUserId(WorkflowId(element), ElementId(element), 0);
			}
		}

		public WorkflowElementSourceControlStatus IsCheckedOut(WorkflowElement workflowElement)
		{
			return new WorkflowElementSourceControlStatus(Provider.GetCheckedOutByUserId(WorkflowId(workflowElement), ElementId(workflowElement)));
		}

		public IDictionary<WorkflowElement, WorkflowElementSourceControlStatus> GetWorkflowElementsStatus(Workflow workflow)
		{
			return Elements(workflow, true).ToDictionary(e => e, IsCheckedOut);
		}

		public IEnumerable<SourceControlVersion> GetVersions(Guid workflowId, WorkflowElement workflowElement)
		{
			return Provider.GetVersions(workflowId, ElementId(workflowElement));
		}

		/// <summary>
		/// Puts the workflow kept with the version back (a form's or an activity's version stands in its
		/// workflow, so only a workflow's versions are got back).
		/// </summary>
		public void GetVersion(WorkflowElement workflowElement, int userId, int versionId, string labelName, bool recursive)
		{
			var workflow = workflowElement as Workflow;
			if (workflow == null)
				throw new NotSupportedException("Only a workflow's versions are got back; get the version of its workflow.");

			string definition = Provider.GetVersionDefinition(workflow.Id, workflow.Id, versionId);
			if (definition == null)
				throw new ArgumentException(string.Format("'{0}' has no version {1}.", workflow, versionId), "versionId");

			Workflow kept;
			using (var reader = XmlReader.Create(new StringReader(definition)))
				kept = (Workflow)new XmlWorkflowElementSerializer().Deserialize(reader);

			var design = Engine.GetServiceWithCheck<IWorkflowDesignService>();
			design.DeleteWorkflow(design.GetWorkflow(workflow.Id));
			design.AddWorkflow(kept);
		}

		/// <summary>
		/// The element, and with recursive its forms and activities (a workflow's) or its child activities.
		/// </summary>
		static IEnumerable<WorkflowElement> Elements(WorkflowElement element, bool recursive)
		{
			yield return element;
			if (!recursive)
				yield break;

			foreach (WorkflowElement child in WfUtil.EnumerateChildWorkflowElements(element, true, true))
			{
				if (child is Form || child is Activity)
					yield return child;
			}
		}

		static Guid WorkflowId(WorkflowElement element)
		{
			Workflow workflow = WfUtil.GetWorkflow(element);
			if (workflow == null)
				throw new ArgumentException("The element is not part of a workflow.", "workflowElement");
			return workflow.Id;
		}

		static Guid ElementId(WorkflowElement element)
		{
			if (element is Workflow)
				return ((Workflow)element).Id;
			if (element is Form)
				return ((Form)element).Id;
			if (element is Activity)
				return ((Activity)element).Id;
			throw new ArgumentException("Only a workflow, a form or an activity is under source control.", "workflowElement");
		}

		static string Serialize(WorkflowElement element)
		{
			var text = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(text))
				new XmlWorkflowElementSerializer().Serialize(writer, element);
			return text.ToString();
		}
	}
}
