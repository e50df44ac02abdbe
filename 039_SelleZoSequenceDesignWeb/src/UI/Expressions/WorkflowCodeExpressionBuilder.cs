/*
 * Code-editor form of the expression builder. It hands its code text box, tree view and validator
 * to the base class through the protected accessors, and keeps the expression text in the code box
 * and the format in the validator. On the first request it chooses the editor's syntax language
 * from the format, and before rendering it registers the code box on the client.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.CodeEditor;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public class WorkflowCodeExpressionBuilder : WorkflowExpressionBuilderBase
    {
        protected CodeTextBox ExpressionCodeTextBox;
        protected ExpressionTextBoxValidator ExpressionTextBoxValidator;
        protected ExpressionTreeView ExpressionTreeView;

        public override string Expression
        {
            get
            {
                // The text lives in the code box, so EnsureChildControls must run first to create
                // it before any read or write.
                EnsureChildControls();
                return ExpressionCodeTextBox.Text;
            }
            set
            {
                EnsureChildControls();
                ExpressionCodeTextBox.Text = value;
            }
        }

        public override bool SupportsExpressionTreeView
        {
            get { return true; }
        }

        public override bool SupportsExpressionTextBoxValidator
        {
            get { return true; }
        }

        public override SqExpressionFormat ExpressionFormat
        {
            get
            {
                EnsureChildControls();
                // The format is held by the validator instead of the base class's ViewState entry,
                // so this property and the validator always agree.
                return ExpressionTextBoxValidator.ExpressionFormat;
            }
            set
            {
                EnsureChildControls();
                ExpressionTextBoxValidator.ExpressionFormat = value;
            }
        }

        public override string ClearExpressionTextBoxClientScript
        {
            get 
            {
                // Script fragment that calls a client clearCodeTextBox function, ready to be
                // embedded by the page.
                return " clearCodeTextBox(); ";
            }
        }

        protected override WebControl ExpressionTextBoxControl
        {
            get
            {
                return ExpressionCodeTextBox;
            }
        }

        protected override SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTreeView ExpressionTreeViewControl
        {
            get
            {
                return ExpressionTreeView;
            }
        }

        protected override SelleZo.Sequence.Design.Web.UI.Expressions.ExpressionTextBoxValidator ExpressionTextBoxValidatorControl
        {
            get
            {
                return ExpressionTextBoxValidator;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Applied only on the first request, so a format change made during a postback does
            // not change the editor language.
            if (!IsPostBack)
            {
                // Object format uses sqexpression for both base and language. JSON and XML string
                // formats keep sqstringexpression as the base with their own language, and any
                // other format uses sqstringexpression for both.
                string languageBase = "sqstringexpression";
                string language = null;

                SqExpressionFormat expressionFormat = ExpressionFormat;
                switch (expressionFormat)
                {
                    case SqExpressionFormat.Object:
                        languageBase = "sqexpression";
                        language = "sqexpression";
                        break;
                    case SqExpressionFormat.JsonString:
                        language = "sqjsonexpression";
                        break;
                    case SqExpressionFormat.XmlString:
                        language = "sqxmlexpression";
                        break;
                    default:
                        language = "sqstringexpression";
                        break;

                }

                ExpressionCodeTextBox.LanguageBase = languageBase;
                ExpressionCodeTextBox.Language = language;

                // The |= can only switch the option on: non-Object formats enable complex-type
                // selection, while Object format keeps the earlier setting.
                ExpressionTreeView.AllowComplexTypeSelection |= (expressionFormat != SqExpressionFormat.Object);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RegisterControlOnClient(ExpressionCodeTextBox);
        }
    }
}
