/*
 * Renders a div of HTML buttons, one for each operator in a fixed list, that paste the operator
 * into an associated ExpressionTextBox on the client. The target is looked up by
 * AssociatedExpressionTextBoxId, first in this control's subtree and then across the page. Nothing
 * is rendered when the ID is empty, and an ArgumentException is thrown when no control matches or
 * the match is another type. ButtonStyle applies to every button and is saved in view state next
 * to the base state.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class ExpressionTextBoxToolbar : WebControl
    {
        /// <summary>
        /// Sixteen tokens, rendered as buttons in this order.
        /// </summary>
        static string[] operators = new string[]
        {
            "+", "-", "*", "/", "(", ")", "AND", "OR", "NOT",
            "=", ">", ">=", "<>", "<", "<=", "NULL"
        };
        private Style buttonStyle;

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Category("Styles")]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Style ButtonStyle
        {
            // Created on first access. If view state is already being tracked, the new style
            // starts tracking too, so values set afterwards are saved.
            get
            {
                if (buttonStyle == null)
                {
                    buttonStyle = new Style();

                    if (IsTrackingViewState)
                        ((IStateManager)buttonStyle).TrackViewState();
                }

                return buttonStyle;
            }
        }

        public string AssociatedExpressionTextBoxId
        {
            get { return ViewState["AssociatedExpressionTextBoxId"] as string; }
            set { ViewState["AssociatedExpressionTextBoxId"] = value; }
        }

        /// <summary>
        /// Replaces the rendering of child controls, so the operator buttons are the only content
        /// of the div.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            string expressionTextBoxId = AssociatedExpressionTextBoxId;

            if (!string.IsNullOrEmpty(expressionTextBoxId))
            {
                Control control = FindControl(this, expressionTextBoxId);

                if (control == null)
                {
                    throw new ArgumentException
                        (
                            string.Format
                            (
                                "Unable to find control with id '{0}' that is associated with the WorkflowExpressionTreeView '{1}'.",
                                expressionTextBoxId,
                                ID
                            )
                        );
                }

                ExpressionTextBox expressionTextBox = control as ExpressionTextBox;

                if (expressionTextBox == null)
                {
                    throw new ArgumentException
                        (
                            string.Format
                            (
                                "The control associated with the WorkflowExpressionTreeView must be of type ExpressionTextBox.",
                                expressionTextBoxId,
                                ID
                            )
                        );
                }

                foreach (string token in operators)
                {
                    writer.AddAttribute("type", "button");
                    writer.AddAttribute("value", token);
                    ButtonStyle.AddAttributesToRender(writer);
                    // Each button calls the client component's paste with the token padded by
                    // spaces; the ">=" button, for example, pastes " >= ". The true argument
                    // HTML-encodes the onclick value.
                    writer.AddAttribute("onclick", string.Format("$find(\"{0}\").paste(\" {1} \", false)", expressionTextBox.ClientID, token), true);
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();
                }
            }
        }

        /// <summary>
        /// Two slots: the base state, then the style's state, or null when the style was never
        /// created.
        /// </summary>
        protected override object SaveViewState()
        {
            return new object[]
            {
                base.SaveViewState(),
                buttonStyle == null ? null : ((IStateManager)buttonStyle).SaveViewState()
            };
        }

        /// <summary>
        /// A null style slot leaves ButtonStyle untouched; a non-null slot creates the style
        /// through the property and loads into it.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState == null)
            {
                base.LoadViewState(null);
                return;
            }

            object[] statesArray = (object[])savedState;
            base.LoadViewState(statesArray[0]);
            if (statesArray[1] != null)
                ((IStateManager)ButtonStyle).LoadViewState(statesArray[1]);
        }

        static Control FindControl(Control parent, string id)
        {
            Control control = FindControlRecursive(parent, id);

            if (control == null)
                control = FindControlRecursive(parent.Page, id);

            return control;
        }

        /// <summary>
        /// Depth-first search that first asks the container's own FindControl and then recurses
        /// into each child. The first match wins, and the result is null for a null container or
        /// when nothing matches.
        /// </summary>
        static Control FindControlRecursive(Control container, string id)
        {
            if (container != null)
            {
                Control control = container.FindControl(id);

                if (control != null)
                    return control;

                foreach (Control childContainer in container.Controls)
                {
                    control = FindControlRecursive(childContainer, id);

                    if (control != null)
                        return control;
                }
            }

            return null;
        }
    }
}
