/*
 * Hosts an expression editor made of a text box, a validator, a toolbar, a tree of workflow items
 * and a tree of functions, and hands these controls to the base builder through the protected
 * control properties. The public properties pass the expression text, format and HTML design-time
 * flag straight through to the text box. Each of them first calls EnsureChildControls so the child
 * controls exist before they are read. At pre-render the layout adapts: an empty item tree is
 * hidden, and its space goes to the functions tree, or to a taller text box when that tree is
 * hidden too.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using SelleZo.Sequence.Expressions;

    /// <summary>
    /// Represents the default <see cref="WorkflowExpressionBuilderBase"/> control.
    /// </summary>
    public class WorkflowExpressionBuilder : WorkflowExpressionBuilderBase
    {
        /// <summary>
        /// Each of these fields is read after EnsureChildControls, so the matching child control
        /// must exist by then; a null field makes the forwarding properties and OnPreRender throw.
        /// </summary>
        protected ExpressionTextBox ExpressionTextBox;
        protected ExpressionTextBoxValidator ExpressionTextBoxValidator;
        protected ExpressionTextBoxToolbar ExpressionTextBoxToolbar;
        protected Label ExpressionTreeViewHeader;
        protected Label FunctionsHeader;
        protected HtmlGenericControl ExpressionTreeViewHolder;
        protected ExpressionTreeView ExpressionTreeView;
        protected ExpressionFuncsTreeView ExpressionFuncsTreeView;

        #region Fields and Properties

        public override string Expression
        {
            get
            {
                // EnsureChildControls runs first so the text box exists even when Expression is
                // read or set before the page's normal control-creation step.
                EnsureChildControls();
                return ExpressionTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                ExpressionTextBox.Text = value;
            }
        }

        public override bool SupportsExpressionTreeView
        {
            get { return true; }
        }

        public override bool SupportsToolbar
        {
            get { return true; }
        }

        public override bool SupportsFuntionsTree
        {
            get { return true; }
        }

        public override bool SupportsExpressionTextBoxValidator
        {
            get { return true; }
        }

        public override bool SupportsHtmlDesigntime
        {
            get { return false; }
        }

        public override SqExpressionFormat ExpressionFormat
        {
            get
            {
                EnsureChildControls();
                return ExpressionTextBox.ExpressionFormat;
            }
            set
            {
                EnsureChildControls();
                ExpressionTextBox.ExpressionFormat = value;
            }
        }

        public override bool EnableHtmlDesigntime
        {
            get
            {
                EnsureChildControls();
                return ExpressionTextBox.EnableHtmlDesigntime;
            }
            set
            {
                EnsureChildControls();
                ExpressionTextBox.EnableHtmlDesigntime = value;
            }
        }

        /// <summary>
        /// DefaultValue(true) only tells designers and serializers the default; the value itself is
        /// kept by the base class.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public override bool ShowToolbar
        {
            get { return base.ShowToolbar; }
            set { base.ShowToolbar = value; }
        }

        /// <summary>
        /// The functions tree's own Visible flag is the stored state: the getter reads it back from
        /// the tree, and the setter changes the header together with the tree so the header follows
        /// it.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public override bool ShowFunctionsTree
        {
            get
            {
                EnsureChildControls();
                return ExpressionFuncsTreeView.Visible;
            }
            set
            {
                EnsureChildControls();
                FunctionsHeader.Visible = value;
                ExpressionFuncsTreeView.Visible = value;
            }
        }
        #endregion

        /// <summary>
        /// Builds client script that finds the text box's client component by its ClientID and
        /// calls its clear method; WorkflowExpressionWizard wraps this script in its
        /// OnClearButtonClick function.
        /// </summary>
        public override string ClearExpressionTextBoxClientScript
        {
            get { return "$find('" + this.ExpressionTextBox.ClientID + "').clear();"; }
        }

        protected override WebControl ExpressionTextBoxControl
        {
            get { return ExpressionTextBox; }
        }

        protected override ExpressionTextBoxToolbar ExpressionTextBoxToolbarControl
        {
            get { return this.ExpressionTextBoxToolbar; }
        }

        protected override ExpressionTreeView ExpressionTreeViewControl
        {
            get { return ExpressionTreeView; }
        }

        protected override ExpressionFuncsTreeView ExpressionFuncsTreeViewControl
        {
            get { return ExpressionFuncsTreeView; }
        }

        protected override ExpressionTextBoxValidator ExpressionTextBoxValidatorControl
        {
            get { return ExpressionTextBoxValidator; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Checked after base.OnPreRender. Example: with an empty item tree and the functions
            // tree shown, the item tree and its header are hidden and the functions tree widens to
            // 100%; with the functions tree hidden as well, the text box grows to 200 pixels tall
            // instead.
            if (ExpressionTreeView.Nodes.Count == 0)
            {
                ExpressionTreeViewHeader.Visible = false;
                ExpressionTreeView.Visible = false;
                if (ShowFunctionsTree)
                {
                    ExpressionFuncsTreeView.Width = Unit.Percentage(100);
                }
                else
                {
                    ExpressionTextBox.Height = Unit.Pixel(200);
                }
            }

            // Only an unset width is defaulted to full width, so a width already set in markup or
            // code is kept.
            if (ExpressionTextBox.Width == Unit.Empty)
                ExpressionTextBox.Width = Unit.Percentage(100);
        }

        /// <summary>
        /// Gives code in the same assembly the text box, making sure it has been created first.
        /// </summary>
        internal ExpressionTextBox GetExpressionTextBox()
        {
            EnsureChildControls();
            return ExpressionTextBox;
        }
    }
}
