using System;
using System.ComponentModel;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.AppStudio
{
	/// <summary>
	/// A property of an activity's diagram shape shown among the activity's own (the properties grid asks
	/// for no edit context of the workflow when a changed property is one of these). It reads the value
	/// from the activity's shape and writes it through an edit
	/// context of that shape, which it submits itself.
	/// </summary>
	public sealed class ActivityWorkflowDiagramElementPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyDescriptor elementProperty;

		public ActivityWorkflowDiagramElementPropertyDescriptor(PropertyDescriptor elementProperty)
			: base(elementProperty)
		{
			this.elementProperty = elementProperty;
		}

		public override Type ComponentType
		{
			get { return typeof(Activity); }
		}

		public override bool IsReadOnly
		{
			get { return this.elementProperty.IsReadOnly; }
		}

		public override Type PropertyType
		{
			get { return this.elementProperty.PropertyType; }
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			var element = GetElement(component);
			return element == null ? null : this.elementProperty.GetValue(element);
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
			var element = GetElement(component);
			if (element == null)
			{
				return;
			}

			var designService = WorkflowRuntime.Engine.GetService<IWorkflowDesignService>();
			using (var context = designService.RequestEditContext(element))
			{
				this.elementProperty.SetValue(context.RootWorkflowElement, value);
				context.SubmitChanges();
			}

			OnValueChanged(component, EventArgs.Empty);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		private static ActivityWorkflowDiagramElement GetElement(object component)
		{
			var activity = component as Activity;
			var workflow = activity == null ? null : WfUtil.GetWorkflow(activity);
			return workflow == null ? null : workflow.DiagramManager.LookupDiagramElementByActivity(activity);
		}
	}
}
