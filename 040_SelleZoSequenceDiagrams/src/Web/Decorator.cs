namespace SelleZo.Sequence.Diagrams.Web {
    #region Using Directives
    using SelleZo.Sequence;
    using SelleZo.Sequence.Activities;
    using System;
    using System.ComponentModel;
    #endregion

    /// <summary>
    /// Defines the an activity diagram element decorator.
    /// </summary>
    public interface IActivityWorkflowDiagramElementDecorator {
        
        /// <summary>
        /// Invoked when the <see cref="ActivityWorkflowDiagramElement"/> 
        /// is rendered inside an <see cref="ActivityView"/> view control.
        /// </summary>
        /// <param name="element">The <see cref="ActivityWorkflowDiagramElement"/> invoking this decorator.</param>
        /// <param name="activity">The <see cref="SelleZo.Sequence.Activity"/> linked via the <see cref="WorkflowDiagramElement"/> ContentSource.</param>
        /// <param name="view">The <see cref="WorkflowDiagramElementView"/> of the <see cref="ActivityWorkflowDiagramElement"/> to customize.</param>
        void Decorate(ActivityWorkflowDiagramElement element, SelleZo.Sequence.Activity activity, WorkflowDiagramElementView view);
    }
    
    /// <summary>
    /// Defines the a comment diagram element decorator.
    /// </summary>
    public interface ICommentWorkflowDiagramElementDecorator {
        
        /// <summary>
        /// Invoked when a <see cref="CommentWorkflowDiagramElement"/> 
        /// is rendered inside a <see cref="CommentView"/> view control.
        /// </summary>
        /// <param name="element">The <see cref="CommentWorkflowDiagramElement"/> invoking this decorator.</param>
        /// <param name="view">The <see cref="WorkflowDiagramElementView"/> of the <see cref="CommentWorkflowDiagramElement"/> to customize.</param>
        void Decorate(CommentWorkflowDiagramElement element, WorkflowDiagramElementView view);
    }
    
    /// <summary>
    /// Defines the a container diagram element decorator.
    /// </summary>
    public interface IContainerWorkflowDiagramElementDecorator {
        
        /// <summary>
        /// Invoked when a <see cref="ContainerWorkflowDiagramElement"/> 
        /// is rendered inside a <see cref="ContainerView"/> view control.
        /// </summary>
        /// <param name="element">The <see cref="ContainerWorkflowDiagramElement"/> invoking this decorator.</param>
        /// <param name="view">The <see cref="WorkflowDiagramElementView"/> of the <see cref="ContainerWorkflowDiagramElement"/> to customize.</param>
        void Decorate(ContainerWorkflowDiagramElement element, WorkflowDiagramElementView view);
    }
    
    /// <summary>
    /// Defines the a label diagram element decorator.
    /// </summary>
    public interface ILabelWorkflowDiagramElementDecorator {
        
        /// <summary>
        /// Invoked when a <see cref="LabelWorkflowDiagramElement"/> 
        /// is rendered inside a <see cref="LabelView"/> view control.
        /// </summary>
        /// <param name="element">The <see cref="LabelWorkflowDiagramElement"/> invoking this decorator.</param>
        /// <param name="view">The <see cref="WorkflowDiagramElementView"/> of the <see cref="LabelWorkflowDiagramElement"/> to customize.</param>
        void Decorate(LabelWorkflowDiagramElement element, WorkflowDiagramElementView view);
    }

    /// <summary>
    /// Defines the a diagram element link decorator.
    /// </summary>
    public interface ILinkWorkflowDiagramElementDecorator {

        /// <summary>
        /// Invoked when a <see cref="Link"/> is displayed inside a <see cref="LinkView"/> view control.
        /// </summary>
        /// <param name="link">The <see cref="Link"/> invoking this decorator.</param>
        /// <param name="view">The <see cref="LinkView"/> of the passed <see cref="Link"/> to customize.</param>
        void Decorate(SelleZo.Sequence.Link link, LinkView view);
    }
    
    /// <summary>
    /// Defines the a swimlane diagram element decorator.
    /// </summary>
    public interface ISwimlaneWorkflowDiagramElementDecorator {
        
        /// <summary>
        /// Invoked when a <see cref="SwimlaneWorkflowDiagramElement"/> 
        /// is rendered inside a <see cref="SwimlaneView"/> view control.
        /// </summary>
        /// <param name="element">The <see cref="SwimlaneWorkflowDiagramElement"/> invoking this decorator.</param>
        /// <param name="view">The <see cref="WorkflowDiagramElementView"/> of the <see cref="SwimlaneWorkflowDiagramElement"/> to customize.</param>
        void Decorate(SwimlaneWorkflowDiagramElement element, WorkflowDiagramElementView view);
    }
    
    /// <summary>
    /// Defines a diagram element decorator.
    /// </summary>
    public interface IWorkflowDiagramElementDecorator {
        
        /// <summary>
        /// The decorator name.
        /// </summary>
        string Name { get; }
    }
    
    /// <summary>
    /// Defines the supported <see cref="Link"/> styles.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(LinkStyleEnumConverter))]
    public enum LinkStyle {
        
        /// <summary>
        /// Members have implicit values starting at 0. Reordering or inserting members changes the
        /// stored numbers of serialized values.
        /// </summary>
        EntityRelation,
        
        ElbowConnector,
        
        SideToSide,
        
        TopToBottom,
        
        SegmentConnector,
        
        OrthConnector,
        
        Loop,
    }
    
    /// <summary>
    /// Defines the available link runtime statuses.
    /// </summary>
    public enum RuntimeWorkflowDiagramElementStatus {

        /// <summary>
        /// None is 0, so it is the default value of an unset field.
        /// </summary>
        None,
        Succeeded, 
        Pending,  
        Faulted, 
    }
}
