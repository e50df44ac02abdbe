/*
 * A wizard view for a web service input activity, with the existing-web-service page at index 1
 * and the method binding page at index 2. Most of the behaviour comes from the base class, which
 * these properties feed with the listener list and binding editor found on those pages. The
 * override of AttachEvents also hooks the binding tree filter, so every node in the binding tree
 * is made unselectable.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Dynamic;
using SelleZo.Sequence.Web.ServiceModel;
using SelleZo.Sequence.Web.UI.Controls;
using SelleZo.Sequence.Design.Web.UI.Dynamic;
using SelleZo.Sequence.Design.Web.UI.Web.Services;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public class WebServiceInputActivityWizard : WebServiceListenerActivityWizardBase
    {
        #region Controls

        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage ActivityDetailsPage;
        protected WebControls.WizardTemplatedPage UseExistingWebServicePage;
        protected WebControls.WizardTemplatedPage MethodBindingPage;
        protected UpdateProgress UpdateProgress1;

        #endregion

        #region Properties

        public override WebControls.WizardForm Wizard
        {
            get { return this.WizardForm; }
        }

        protected override int UseExistingWebServicePageIndex
        {
            get { return 1; }
        }

        protected override int MethodBindingPageIndex
        {
            get { return 2; }
        }

        protected override WsListenersList WsListenersList
        {
            get { return WizardForm.WizardPages[UseExistingWebServicePageIndex].FindControl<WsListenersList>("WsListenersList"); }
        }

        protected override MethodBindingEditor MethodBinding
        {
            get { return WizardForm.WizardPages[MethodBindingPageIndex].FindControl<MethodBindingEditor>("MethodBinding"); }
        }

        #endregion

        #region Methods

        protected override void AttachEvents()
        {
            base.AttachEvents();
            // The base handlers are attached first, then the filter that disables selection on the
            // tree nodes.
            MethodBinding.FilterBindingTreeNodes += OnMethodBindingFilterBindingTreeNodes;
        }

        private void OnMethodBindingFilterBindingTreeNodes(object sender, BindingTreeNodeFilterEventArgs e)
        {
            DisableBindingTreeNodeSelect(e.Nodes);
        }

        /// <summary>
        /// Walks the tree depth-first, setting each node's select action to None and recursing into
        /// its children. An empty collection ends that branch.
        /// </summary>
        private void DisableBindingTreeNodeSelect(TreeNodeCollection nodes)
        {
            if (nodes.Count > 0)
            {
                foreach (TreeNode node in nodes)
                {
                    node.SelectAction = TreeNodeSelectAction.None;
                    DisableBindingTreeNodeSelect(node.ChildNodes);
                }
            }
        }   

        #endregion
    }
}
