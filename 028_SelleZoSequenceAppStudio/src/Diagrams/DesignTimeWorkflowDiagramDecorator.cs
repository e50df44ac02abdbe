namespace SelleZo.Sequence.AppStudio.Diagrams
{
    using SelleZo.Sequence.AppStudio.DesignerOption;
    using SelleZo.Sequence.Diagrams;
    using SelleZo.Sequence.Diagrams.Web;
    using WorkflowDiagramControl = SelleZo.Sequence.Diagrams.Web.UI.WorkflowDiagramControl;

    /// <summary>
    /// The diagram wrapper page's decorator: draws the diagram as the designer shows it,
    /// the way the designer's own diagram control does: a disabled activity dashed, and an activity's or
    /// container's description only where its shape asks for it and the user's options show descriptions.
    /// </summary>
    internal sealed class DesignTimeWorkflowDiagramDecorator : WorkflowDiagramDecorator,
                                                               IActivityWorkflowDiagramElementDecorator,
                                                               IContainerWorkflowDiagramElementDecorator
    {
        private readonly WorkflowDesignerOptions options;
        private readonly WorkflowDiagramControl control;

        public DesignTimeWorkflowDiagramDecorator(WorkflowDesignerOptions options, WorkflowDiagramControl control)
        {
            this.options = options;
            this.control = control;
        }

        public override void RegisterElementDecorators(WorkflowDiagramElementDecoratorManager elementDecoratorManager)
        {
            elementDecoratorManager.ActivityDecorators.Add(this);
            elementDecoratorManager.ContainerDecorators.Add(this);
        }

        void IActivityWorkflowDiagramElementDecorator.Decorate(ActivityWorkflowDiagramElement element, Activity activity, WorkflowDiagramElementView view)
        {
            view.ShowDescription = this.options.DisplayActivityDescription && element.DisplayDescription;

            if (!activity.Enabled)
            {
                view.Style += ";dashed=1;";
            }
        }

        void IContainerWorkflowDiagramElementDecorator.Decorate(ContainerWorkflowDiagramElement element, WorkflowDiagramElementView view)
        {
            view.ShowDescription = this.options.DisplayActivityDescription && element.DisplayDescription;
        }
    }
}
