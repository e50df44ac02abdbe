/*
 * Validator that checks whether the associated control's text parses as an expression and, unless
 * type conversion is disabled, whether the result fits a target type. EvaluateIsValid reads text
 * and format from an ExpressionTextBox, an ExpressionPickerTextBox or a TextBox, decodes HTML
 * content, raises ParseContextCreating and then parses with ParseArguments. The target type comes
 * from ExpressionClrType when that is set, otherwise from ExpressionType. Any exception marks the
 * input invalid and puts its message, optionally wrapped by ErrorMessageFormatString, into
 * ErrorMessage.
 */
namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    using System;
    using System.Drawing.Design;
    using System.Linq.Expressions;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Expressions = SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Utility;

    public sealed class ExpressionTextBoxValidator : BaseValidator
    {
        /// <summary>
        /// Held in a field rather than view state, so it lasts for one request. A
        /// ParseContextCreating handler runs before any parse and can set it.
        /// </summary>
        object[] parseArguments;

        public bool ValidateEmptyExpression
        {
            get
            {
                object savedValidateEmptyExpression = ViewState["ValidateEmptyExpression"];
                return (savedValidateEmptyExpression != null) && ((bool)savedValidateEmptyExpression);
            }
            set { ViewState["ValidateEmptyExpression"] = value; }
        }

        /// <summary>
        /// Used only when ExpressionClrType is empty; returns TypeCode.Object when never set.
        /// </summary>
        public TypeCode ExpressionType
        {
            get
            {
                object expressionType = ViewState["TypeCode"];
                if (expressionType != null)
                    return (TypeCode)expressionType;

                return TypeCode.Object;
            }
            set { ViewState["TypeCode"] = value; }
        }

        /// <summary>
        /// A type name resolved with Type.GetType; when set, it takes precedence over
        /// ExpressionType.
        /// </summary>
        public string ExpressionClrType
        {
            get { return ViewState.Get<string>("ClrType"); }
            set { ViewState.Set<string>("ClrType", value); }
        }

        public string EmptyExpressionErrorText
        {
            get { return ViewState["EmptyExpressionErrorText"] as string; }
            set { ViewState["EmptyExpressionErrorText"] = value; }
        }

        public object[] ParseArguments
        {
            get { return parseArguments; }
            set { parseArguments = value; }
        }

        /// <summary>
        /// Applies only when the validated control is neither an ExpressionTextBox nor an
        /// ExpressionPickerTextBox; returns String when never set.
        /// </summary>
        public Expressions.SqExpressionFormat ExpressionFormat
        {
            get { return ViewState.Get<Expressions.SqExpressionFormat>("ExpressionFormat", Expressions.SqExpressionFormat.String); }
            set { ViewState.Set<Expressions.SqExpressionFormat>("ExpressionFormat", value); }
        }

        /// <summary>
        /// A String.Format pattern whose {0} receives the exception message, such as "Invalid:
        /// {0}".
        /// </summary>
        public string ErrorMessageFormatString
        {
            get { return ViewState["ErrorMessageFormatString"] as string; }
            set { ViewState["ErrorMessageFormatString"] = value; }
        }

        public bool DisableTypeConvert
        {
            get
            {
                object value = ViewState["DisableTypeConvert"];
                return value != null && (bool)value;
            }
            set { ViewState["DisableTypeConvert"] = value; }
        }

        public event EventHandler ParseContextCreating;

        protected override bool EvaluateIsValid()
        {
            try
            {
                // With an empty ControlToValidate the method falls through and returns false; an
                // ID that matches no control counts as valid.
                if (ControlToValidate.Length > 0)
                {
                    WebControl control = GetControlToValidate(ControlToValidate);

                    if (control == null)
                        return true;

                    string expressionText = string.Empty;
                    Expressions.SqExpressionFormat format = this.ExpressionFormat;

                    // ExpressionTextBox derives from WebControl, not TextBox, so the else-if below
                    // does not overwrite what is read here.
                    if (control is ExpressionTextBox)
                    {
                        expressionText = ((ExpressionTextBox)control).Text;
                        format = ((ExpressionTextBox)control).ExpressionFormat;
                    }

                    if (control is ExpressionPickerTextBox)
                    {
                        expressionText = ((ExpressionPickerTextBox)control).Text;
                        format = ((ExpressionPickerTextBox)control).ExpressionFormat;
                    }
                    else if (control is TextBox)
                        expressionText = ((TextBox)control).Text;

                    // Empty text is valid unless ValidateEmptyExpression is set; in that case
                    // EmptyExpressionErrorText becomes the message.
                    if (String.IsNullOrEmpty(expressionText))
                    {
                        if (ValidateEmptyExpression)
                        {
                            ErrorMessage = EmptyExpressionErrorText;
                            return false;
                        }

                        return true;
                    }

                    // Rich editor content arrives HTML-encoded, for example "&lt;" for "<", and
                    // has to be decoded before parsing.
                    if (format == Expressions.SqExpressionFormat.HtmlString)
                        expressionText = HttpUtility.HtmlDecode(expressionText);

                    var expression = Expressions.SqExpression.Create(expressionText, format);
                    // Raised after the expression object exists but before any parse, so handlers
                    // can still change ParseArguments.
                    OnParseContextCreating();

                    // Determine we are parsing just for syntax validation or we are trying to determine the expression type.
                    Type expressionType = typeof(System.Object);
                    object oldExpressionValue = null;
                    // An exception while resolving the type is swallowed, and the target stays
                    // object.
                    try
                    {
                        var expressionClrType = this.ExpressionClrType;
                        expressionType = string.IsNullOrEmpty(expressionClrType) ? TypeCodeToType(this.ExpressionType) : Type.GetType(expressionClrType);
                    }
                    catch
                    {
                    }

                    // Nullable handling, traced: an int? expression with an int? target turns both
                    // into int; an int expression with an int? target turns the target into int;
                    // an int? expression with an int target leaves both unchanged.
                    if (!DisableTypeConvert)
                    {
                        // perform a type parse and test to see if it compatible with the target type.
                        // E.g. expr == int and target == string fails because it could be '4' +2
                        var lambdaExpression = expression.Parse(parseArguments);
                        var originalExprType = expressionType;
                        var lambdaExprType = lambdaExpression.Body.Type;

                        var exprIsNullable = TypeUtil.IsNullableType(lambdaExprType);
                        var targetIsNullable = TypeUtil.IsNullableType(expressionType);

                        if (exprIsNullable && targetIsNullable)
                        {
                            lambdaExprType = TypeUtil.GetNonNullableType(lambdaExprType);
                            expressionType = TypeUtil.GetNonNullableType(expressionType);
                        }
                        else if (targetIsNullable && !exprIsNullable)
                            expressionType = TypeUtil.GetNonNullableType(expressionType);
                                                
                        // When either side is not a class, the default value of the expression's
                        // type is converted to the target type. Only if that conversion fails is
                        // the expression parsed again against the original, possibly nullable
                        // target, and a throwing parse lands in the catch below. When both sides
                        // are classes, the expression is parsed against the target type.
                        if (!lambdaExprType.IsClass || !expressionType.IsClass)
                        {
                            // This is a workaround. The "Parse(object[])" fails with IntPtrs (and probably many others), because it always has T return type,
                            // therefore it fails to compile. 

                            // Here we have to find the site of the problem, try to convert it's value accordingly and retry parser.
                            if (!TypeUtil.TryConvertValue(TypeUtil.GetDefaultValue(lambdaExprType), expressionType, out oldExpressionValue))
                                expression.Parse(originalExprType, parseArguments);
                        }
                        else
                            expression.Parse(expressionType, parseArguments);
                    }
                    else if (expressionType != null)
                        expression.Parse(expressionType, parseArguments);
                    else
                        expression.Parse(parseArguments);

                    return true;
                }
            }
            catch (Exception e)
            {
                string formatString = ErrorMessageFormatString;

                if (!String.IsNullOrEmpty(formatString))
                    ErrorMessage = String.Format(formatString, e.Message);
                else
                    ErrorMessage = e.Message;
            }

            return false;
        }
        /// <summary>
        /// Searches this validator's naming container. A match that is not a WebControl makes the
        /// cast throw, which EvaluateIsValid's catch turns into a failed validation.
        /// </summary>
        private WebControl GetControlToValidate(string controlToValidateId)
        {
            return (WebControl)NamingContainer.FindControl(controlToValidateId);
        }

        private void OnParseContextCreating()
        {
            if (ParseContextCreating != null)
                ParseContextCreating(this, EventArgs.Empty);
        }


        static Type TypeCodeToType(TypeCode typeCode)
        {
            return TypeUtil.TypeCodeToType(typeCode);
        }
    }
}
