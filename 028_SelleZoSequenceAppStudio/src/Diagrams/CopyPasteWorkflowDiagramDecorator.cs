/*
 * Marks diagram elements that are on the copy-and-paste clipboard and tells the page script the
 * clipboard state. The constructor reads the clipboard selection from session and indexes its
 * elements by id. RegisterElementDecorators adds this one object to all six element decorator
 * lists, and each Decorate call appends a cut style to an element whose id is in that index when
 * the selection was cut. RegisterScrips writes the clipboard flags and the application root path
 * as script variables.
 */
#region Using Directives

using SelleZo.Sequence.AppStudio.Proxies;
using SelleZo.Sequence.Diagrams;
using SelleZo.Sequence.Diagrams.Web;
using SelleZo.Sequence.Diagrams.Web.UI;
using System;
using System.Collections.Generic;
using System.Text;
using SelleZo.Sequence.Web;
using System.Diagnostics;

#endregion

namespace SelleZo.Sequence.AppStudio.Diagrams
{
    // The diagram wrapper page hands the diagram control of 040 (its designer file declares that one);
    // inside this namespace the name would otherwise find the designer's own WorkflowDiagramControl.
    using WorkflowDiagramControl = SelleZo.Sequence.Diagrams.Web.UI.WorkflowDiagramControl;

    #region CopyPasteWorkflowDiagramDecorator
    internal class CopyPasteWorkflowDiagramDecorator : WorkflowDiagramDecorator,
                                                       IActivityWorkflowDiagramElementDecorator,
                                                       ICommentWorkflowDiagramElementDecorator,
                                                       IContainerWorkflowDiagramElementDecorator,
                                                       ILabelWorkflowDiagramElementDecorator,
                                                       ISwimlaneWorkflowDiagramElementDecorator,
                                                       ILinkWorkflowDiagramElementDecorator
    {
        #region fields

        private WorkflowDiagramControl control;
        /// <summary>
        /// Clipboard selection read from session; null when nothing was copied.
        /// </summary>
        private WorkflowDiagramElementsSelection context;
        /// <summary>
        /// Built only when the selection has elements, so it stays null otherwise and may be read
        /// only while enabled is true.
        /// </summary>
        private Dictionary<Guid, SelectedWorkflowDiagramElementProxy> elementsMap;
        private bool enabled;

        #endregion

        #region constructors

        public CopyPasteWorkflowDiagramDecorator(WorkflowDiagramControl control)
        {
            this.control = control;
            // The session value is cast with as, so a missing value, or one of another type,
            // leaves the decorator disabled.
            this.context = control.Page.Session["AppStudio.Diagram.CopyContext"] as WorkflowDiagramElementsSelection;
            if (context != null && context.Elements != null && context.Elements.Length > 0)
            {
                this.elementsMap = new Dictionary<Guid, SelectedWorkflowDiagramElementProxy>();
                foreach (var item in context.Elements)
                {
                    // Indexer assignment keeps the last element for a repeated id instead of
                    // throwing as Add would.
                    this.elementsMap[item.Id] = item;
                }

                this.enabled = true;
            }
        }
        #endregion

        #region DiagramDecorator implementation

        /// <summary>
        /// Emits one script block of global variables. Unlike the decorating methods, this checks
        /// only whether a selection exists: a selection with no elements still gets the
        /// context-based status built with true.
        /// </summary>
        public override void RegisterScrips(IList<string> scripts)
        {
            PasteWorkflowElementsStatus status = null;
            if (this.context == null)
            {
                status = new PasteWorkflowElementsStatus(false, false, false);
            }
            else
            {
                status = new PasteWorkflowElementsStatus(this.context.ShouldAskCopyForm, true, this.context.IsCut);
            }

            var scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine("<script>");
            scriptBuilder.AppendFormat("var clipboardInUse = {0};\n", status.CanPaste.ToString().ToLower());
            scriptBuilder.AppendFormat("var shouldAskToCopyForm = {0};\n", status.ShouldAskCopyForm.ToString().ToLower());
            scriptBuilder.AppendFormat("var isCut = {0};\n", status.IsCut.ToString().ToLower());
            // ResolveUrl("~/") turns the application root into a path such as "/" or "/app/" from
            // which scripts build URLs.
            scriptBuilder.AppendFormat("var relPath = \"{0}\";\n", this.control.Page.ResolveUrl("~/"));
            scriptBuilder.AppendLine("</script>");
            scripts.Add(scriptBuilder.ToString());
        }

        /// <summary>
        /// One instance decorates every element kind, so all six lists share the same clipboard
        /// index.
        /// </summary>
        public override void RegisterElementDecorators(WorkflowDiagramElementDecoratorManager elementDecoratorManager)
        {
            elementDecoratorManager.ActivityDecorators.Add(this);
            elementDecoratorManager.CommentDecorators.Add(this);
            elementDecoratorManager.ContainerDecorators.Add(this);
            elementDecoratorManager.LabelDecorators.Add(this);
            elementDecoratorManager.SwimlaneDecorators.Add(this);
            elementDecoratorManager.LinkDecorators.Add(this);
        }

        #endregion

        #region IActivityWorkflowDiagramElementDecorator Members

        /// <summary>
        /// Activities are matched by the activity's id; the other element kinds use the element's
        /// own id.
        /// </summary>
        void IActivityWorkflowDiagramElementDecorator.Decorate(ActivityWorkflowDiagramElement element, Activity activity, WorkflowDiagramElementView view)
        {
            if (this.enabled == true)
            {
                this.Decorate(activity.Id, view);
            }
        }

        #endregion

        #region ICommentWorkflowDiagramElementDecorator Members

        void ICommentWorkflowDiagramElementDecorator.Decorate(CommentWorkflowDiagramElement element, WorkflowDiagramElementView view)
        {
            if (this.enabled == true)
            {
                this.Decorate(element.Id, view);
            }
        }

        #endregion

        #region IContainerWorkflowDiagramElementDecorator Members

        void IContainerWorkflowDiagramElementDecorator.Decorate(ContainerWorkflowDiagramElement element, WorkflowDiagramElementView view)
        {
            if (this.enabled == true)
            {
                this.Decorate(element.Id, view);
            }
        }

        #endregion

        #region ILabelWorkflowDiagramElementDecorator Members

        void ILabelWorkflowDiagramElementDecorator.Decorate(LabelWorkflowDiagramElement element, WorkflowDiagramElementView view)
        {
            if (this.enabled == true)
            {
                this.Decorate(element.Id, view);
            }
        }

        #endregion

        #region ISwimlaneWorkflowDiagramElementDecorator Members

        void ISwimlaneWorkflowDiagramElementDecorator.Decorate(SwimlaneWorkflowDiagramElement element, WorkflowDiagramElementView view)
        {
            if (this.enabled == true)
            {
                this.Decorate(element.Id, view);
            }
        }

        #endregion

        #region ILinkWorkflowDiagramElementDecorator Members

        void ILinkWorkflowDiagramElementDecorator.Decorate(Link link, LinkView view)
        {
            // enabled is tested first and && short-circuits, so the null elementsMap is never read
            // when nothing is on the clipboard.
            if (this.enabled == true && this.elementsMap.ContainsKey(link.Id)  && this.context.IsCut == true)
            {
                view.Style = view.Style + ";cut;";
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Shared by the non-link decorators, which call it only when enabled because elementsMap
        /// is null otherwise. A style of "a" becomes "a;cut;"; elements that were copied but not
        /// cut keep their style.
        /// </summary>
        private void Decorate(Guid id, WorkflowDiagramElementView view)
        {
            if (this.elementsMap.ContainsKey(id) && this.context.IsCut == true)
            {
                view.Style = view.Style + ";cut;";
            }
        }
        #endregion
    }
    #endregion
}
