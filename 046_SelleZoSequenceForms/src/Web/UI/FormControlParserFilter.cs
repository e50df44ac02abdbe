/*
 * Parser filter for form user controls. It allows all controls, base types and virtual references,
 * but refuses server-side includes and replaces inline code with controls. Brace-wrapped <%= %>
 * and <%# %> snippets, data-bound attributes and event attributes each become a parsing control
 * that carries the code and its source line and evaluates or wires it at run time. Every other
 * code construct throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.Parsing;

namespace SelleZo.Sequence.Forms.Web.UI
{
    public class FormControlParserFilter : PageParserFilter
    {
        public override bool AllowBaseType(Type baseType)
        {
            return true;
        }

        /// <summary>
        /// Code is reported as allowed; the individual constructs are vetted in
        /// ProcessCodeConstruct.
        /// </summary>
        public override bool AllowCode
        {
            get { return true; }
        }

        public override bool AllowControl(Type controlType, ControlBuilder builder)
        {
            return true;
        }

        public override bool AllowServerSideInclude(string includeVirtualPath)
        {
            return false;
        }

        public override bool AllowVirtualReference(string referenceVirtualPath, VirtualReferenceType referenceType)
        {
            return true;
        }

        public override CompilationMode GetCompilationMode(CompilationMode current)
        {
            return current;
        }

        public override Type GetNoCompileUserControlType()
        {
            return typeof(UserControl);
        }

        /// <summary>
        /// A value of -1 sets no limit on the number of controls or dependencies.
        /// </summary>
        public override int NumberOfControlsAllowed
        {
            get { return -1; }
        }

        public override int NumberOfDirectDependenciesAllowed
        {
            get { return -1; }
        }

        public override int TotalNumberOfDependenciesAllowed
        {
            get { return -1; }
        }

        /// <summary>
        /// For the control directive, autoeventwireup is removed whatever its value, and inherits
        /// defaults to FormControl. An explicit inherits is kept, but GetFormTemplateControl throws
        /// unless the hosting type implements IFormTemplateControl.
        /// </summary>
        public override void PreprocessDirective(string directiveName, IDictionary attributes)
        {
            if (String.Compare("control", directiveName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (attributes.Contains("autoeventwireup"))
                {
                    attributes.Remove("autoeventwireup");
                }

                if (!attributes.Contains("inherits"))
                {
                    attributes["inherits"] = typeof(FormControl).AssemblyQualifiedName;
                }
            }
        }

        /// <summary>
        /// Only brace-wrapped snippets pass. For example, &lt;%= {Total} %&gt; becomes an
        /// ExpressionSnippetControl, while &lt;%= Total %&gt; throws. Returning true tells the
        /// parser the construct has been handled.
        /// </summary>
        public override bool ProcessCodeConstruct(CodeConstructType codeType, String code)
        {
            Type controlType = null;
            Hashtable attributes = new Hashtable();

            attributes["Code"] = code;
            // Line is the filter's current source line, stored so that run-time errors can point
            // back into the markup.
            attributes["Line"] = Line;

            switch (codeType)
            {
                case CodeConstructType.ExpressionSnippet:
                    if (code.TrimStart().StartsWith("{") && code.TrimEnd().EndsWith("}"))
                    {
                        controlType = typeof(ExpressionSnippetControl);
                    }
                    else
                    {
                        throw new InvalidOperationException("Code blocks are not allowed.");
                    }

                    break;

                // Data-binding snippets follow the same brace rule and become a
                // DataBindingIslandControl, which is evaluated when data binding runs.
                case CodeConstructType.DataBindingSnippet:
                    if (code.TrimStart().StartsWith("{") && code.TrimEnd().EndsWith("}"))
                    {
                        controlType = typeof(DataBindingIslandControl);
                    }
                    else
                    {
                        throw new InvalidOperationException("Code blocks are not allowed.");
                    }

                    break;

                case CodeConstructType.CodeSnippet:
                case CodeConstructType.ScriptTag:
                    throw new InvalidOperationException("Script tags or code blocks are not allowed.");
                // Any other construct is rejected as well.
                default:
                    throw new InvalidOperationException("Code blocks are not allowed.");
            }

            // AddControl places a control of the chosen type here, passing these entries as its
            // attributes.
            AddControl(controlType, attributes);

            return true;
        }

        /// <summary>
        /// An attribute such as Text="&lt;%# {Name} %&gt;" becomes a DataBindingControl that refers
        /// to its control by ID. A missing ID or missing braces makes parsing fail.
        /// </summary>
        public override bool ProcessDataBindingAttribute(string controlId, string attributeName, string code)
        {
            if (String.IsNullOrEmpty(controlId))
            {
                throw new Exception("The control must have an ID in order to use a databound attribute.");
            }

            if (!code.TrimStart().StartsWith("{") || !code.TrimEnd().EndsWith("}"))
            {
                throw new InvalidOperationException("Code blocks are not allowed.");
            }

            Hashtable attributes = new Hashtable();

            attributes["Code"] = code;
            attributes["TargetId"] = controlId ?? String.Empty;
            attributes["AttributeName"] = attributeName;
            attributes["Line"] = Line;

            AddControl(typeof(DataBindingControl), attributes);

            return true;
        }

        /// <summary>
        /// An event attribute that names a handler becomes an EventHookupControl. The ID is
        /// required because that control locates its target with FindControl during Init.
        /// </summary>
        public override bool ProcessEventHookup(string controlId, string eventName, string handlerName)
        {
            if (String.IsNullOrEmpty(controlId))
            {
                throw new Exception("The control must have an ID in order to use event hookup");
            }

            Hashtable attributes = new Hashtable();

            attributes["TargetId"] = controlId;
            attributes["EventName"] = eventName;
            attributes["HandlerName"] = handlerName;
            attributes["Line"] = Line;

            AddControl(typeof(EventHookupControl), attributes);

            return true;
        }
    }
}
