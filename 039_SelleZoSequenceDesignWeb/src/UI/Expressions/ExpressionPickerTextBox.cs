/*
 * Provides a text box whose built-in button opens the expression wizard and writes the chosen
 * expression back into the box. It also provides an event-args type that rebuilds a business-rule
 * expression from bytes. When the child controls are built, the control raises RetrieveRuntime to
 * collect runtime objects (workflow, activity, form) and caches them in runtimeArguments. It then
 * uses them to fill WorkflowExpressionWizardOptions and the button's client click script.
 * ValidateExpression reuses the same cache, so whichever of the two runs first fires the event
 * while the array is still null. BusinessRuleExpressionChangedEventArgs deserializes its bytes
 * through a binder that limits which types may be bound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.Expressions;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Expressions;
using SelleZo.Rad.Web.UI;
using Button = System.Web.UI.WebControls.Button;

namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    /// <summary>
    /// Text box that keeps all its settings in ViewState, so they survive postbacks, and turns its
    /// built-in button into a launcher for the expression wizard.
    /// </summary>
    public class ExpressionPickerTextBox : SelleZo.Sequence.Forms.Web.UI.Controls.TextBox
    {
        [DefaultValue(false)]
        [Description("Whether to register the selected skin automatically")]
        [NotifyParentProperty(true)]
        public override bool EnableEmbeddedSkins
        {
            get
            {
                // With no stored value, false is pushed through the base setter so the default is
                // off; a value set earlier is left as it is.
                if (ViewState["EnableEmbeddedSkins"] == null)
                    base.EnableEmbeddedSkins = false;

                return base.EnableEmbeddedSkins;
            }
            set { base.EnableEmbeddedSkins = value; }
        }

        public override string Skin
        {
            get
            {
                // Same pattern as EnableEmbeddedSkins: with no stored skin, the skin name defaults
                // to "ExpressionPickerTextBox".
                if (ViewState["Skin"] == null)
                    base.Skin = "ExpressionPickerTextBox";

                return base.Skin;
            }
            set { base.Skin = value; }
        }

        public override bool ShowButton
        {
            // The getter returns true and the setter ignores its value, so for this class
            // CreateChildControls always enters its button branch.
            get { return true; }
            set { }
        }

        public string ExpressionPageTitle
        {
            // Stored under the key ExpressionPopupPageTitle rather than the property name; reads
            // null when unset.
            get { return ViewState["ExpressionPopupPageTitle"] != null ? ViewState["ExpressionPopupPageTitle"].ToString() : null; }
            set { ViewState["ExpressionPopupPageTitle"] = value; }
        }

        public string ExpressionWizardTitle
        {
            get { return ViewState["ExpressionWizardTitle"] != null ? ViewState["ExpressionWizardTitle"].ToString() : null; }
            set { ViewState["ExpressionWizardTitle"] = value; }
        }

        public string ExpressionClrType
        {
            get { return ViewState["ExpressionClrType"] != null ? ViewState["ExpressionClrType"].ToString() : null; }
            set { ViewState["ExpressionClrType"] = value; }
        }

        public TypeCode? ExpressionType
        {
            get
            {
                // The TypeCode is stored boxed and read back through ToString and Enum.Parse: a
                // stored TypeCode.String becomes "String", which parses back to TypeCode.String.
                // Null or empty gives null.
                string type = ViewState["ExpressionType"] != null ? ViewState["ExpressionType"].ToString() : null;
                return !String.IsNullOrEmpty(type) ? (TypeCode?)Enum.Parse(typeof(TypeCode), type) : null;
            }
            set { ViewState["ExpressionType"] = value; }
        }

        public SqExpressionFormat ExpressionFormat
        {
            // When nothing is stored, this returns the enum's default value.
            get { return ViewState["ExpressionFormat"] == null ? default(SqExpressionFormat) : (SqExpressionFormat)ViewState["ExpressionFormat"]; }
            set { ViewState["ExpressionFormat"] = value; }
        }

        /// <summary>
        /// Handlers live in the control's Events list under the RetrieveRuntimeEvent key rather
        /// than in a delegate field.
        /// </summary>
        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
        {
            add { this.Events.AddHandler(RetrieveRuntimeEvent, value); }
            remove { this.Events.RemoveHandler(RetrieveRuntimeEvent, value); }
        }

        public SqExpression ExpressionValue
        {
            get
            {
                // A null Text gives null; otherwise the text is wrapped with SqExpression.Create
                // in the current ExpressionFormat. Create is called again on every read.
                if (this.Text == null)
                {
                    return null;
                }

                return SqExpression.Create(this.Text, this.ExpressionFormat);
            }
        }

        public string OnClientBeforeExpressionWizardOpen
        {
            get
            {
                return ViewState["OnClientBeforeExpressionWizardOpen"]?.ToString();
            }
            set
            {
                ViewState["OnClientBeforeExpressionWizardOpen"] = value;
            }
        }

        public bool ValidateOnExpressionWizardClose
        {
            get
            {
                // Defaults to false when nothing is stored; CreateChildControls copies it into the
                // wizard options as ValidateOnClose.
                return ViewState.Get<bool>("ValidateOnExpressionWizardClose", false);
            }
            set
            {
                ViewState.Set<bool>("ValidateOnExpressionWizardClose", value);
            }
        }

        /// <summary>
        /// Static key object that identifies RetrieveRuntime handlers in Events, shared by all
        /// instances.
        /// </summary>
        private static readonly object RetrieveRuntimeEvent = new object();
        /// <summary>
        /// Runtime objects supplied by RetrieveRuntime handlers. They are requested only while this
        /// is null and are not kept in ViewState, so every request fetches them again.
        /// </summary>
        private object[] runtimeArguments;

        protected void OnRetrieveRuntime(RetrieveExpressionArgumentsEventArgs args)
        {
            // Looks up the combined delegate by key; with no subscribers nothing runs, and args
            // keep the RuntimeArguments they were created with.
            EventHandler<RetrieveExpressionArgumentsEventArgs> expressionEvent = (EventHandler<RetrieveExpressionArgumentsEventArgs>)Events[RetrieveRuntimeEvent];

            if (expressionEvent != null)
            {
                expressionEvent(this, args);
            }
        }

        protected override void CreateChildControls()
        {
            // Clear out derived controls
            this.Controls.Clear();
            
            if (this.ShowButton)
            {
                if (!string.IsNullOrEmpty(this.ButtonCssClass))
                {
                    // ButtonCssClass is HTML-encoded before it is appended after the fixed
                    // riButton class.
                    this.ButtonContainer.Attributes["class"] = @"riButton " + System.Web.HttpUtility.HtmlEncode(this.ButtonCssClass);
                }
                else
                {
                    this.ButtonContainer.Attributes["class"] = @"riButton";
                }

                // The container is given href "#" and onclick "return false;" so clicking it does
                // not navigate, and its id is ClientID plus "_GoButton".
                this.ButtonContainer.Attributes["href"] = @"#";
                
                this.ButtonContainer.Attributes["onclick"] = @"return false;";
                this.ButtonContainer.Attributes["id"] = this.ClientID + @"_GoButton";

                // CausesValidation and UseSubmitBehavior are both false, so a click neither
                // validates nor submits the page; its behaviour comes only from OnClientClick.
                Button btn = new Button
                {
                    ID = @"ShowExpressionWizardButton",
                    SkinID = @"3DotsButtonInsideTextBox",
                    CausesValidation = false,
                    UseSubmitBehavior = false
                };

                // Stays null when there are no runtime arguments. In that case the button is added
                // with no OnClientClick and opens no wizard.
                WorkflowExpressionWizardOptions options = null;


                RetrieveExpressionArgumentsEventArgs eventArgs = new RetrieveExpressionArgumentsEventArgs();
                // Handlers are asked only when nothing is cached, so a second build of the
                // children in the same request reuses the earlier array.
                if (runtimeArguments == null)
                {
                    OnRetrieveRuntime(eventArgs);
                    runtimeArguments = eventArgs.RuntimeArguments;
                }

                if ((runtimeArguments != null) && (runtimeArguments.Length > 0))
                {
                    Workflow workflowArg = null;
                    Activity activityArg = null;
                    SelleZo.Sequence.Forms.Form formArg = null;

                    // Picks out runtime objects by type. Nulls and other types are ignored, and
                    // when two objects of one type appear, the later one wins.
                    foreach (object arg in runtimeArguments)
                    {
                        if (arg != null)
                        {
                            if (arg is Workflow)
                            {
                                workflowArg = (Workflow)arg;
                            }
                            else if (arg is Activity)
                            {
                                activityArg = (Activity)arg;
                            }
                            else if (arg is SelleZo.Sequence.Forms.Form)
                            {
                                formArg = (SelleZo.Sequence.Forms.Form)arg;
                            }
                        }
                    }

                    // A Workflow argument takes priority. Without one, the activity's workflow is
                    // used, and failing that the form's.
                    if ((activityArg != null) && (workflowArg == null))
                    {
                        workflowArg = activityArg.Workflow;
                    }

                    if ((formArg != null) && (workflowArg == null))
                    {
                        workflowArg = formArg.Workflow;
                    }

                    options = new WorkflowExpressionWizardOptions(this, workflowArg, activityArg, formArg);

                    options.PageTitle = this.ExpressionPageTitle;
                    options.WizardTitle = this.ExpressionWizardTitle;

                    options.ExpressionFormat = this.ExpressionFormat;
                    options.ExpressionClrType = this.ExpressionClrType;

                    options.ValidateOnClose = this.ValidateOnExpressionWizardClose;

                    // Client function that appends the box's current value to the wizard URL.
                    // Values longer than 100 characters go through __sendData as "object=";
                    // shorter ones are URL-encoded as "value=". For example "page.aspx" with text
                    // "x" becomes "page.aspx?value=x", and a URL that already has "?" gets
                    // "&value=x".
                    options.ClientUrlModifier = @"
function(url) 
{
    var v;
    var control = $find(""" + this.ClientID + @""");
    if (control !== null)
    {
        v = $find(""" + this.ClientID + @""").get_value();
    }
    
    return url + ((url.indexOf(""?"") == -1) ? ""?"" : ""&"") + ((v.length > 100) ? ""object="" + __sendData(" + this.ClientID + @".id, 1) : ""value="" + encodeURIComponent(v));
}";
                    // The options' expression type is overridden only when one has been set on
                    // this control.
                    if (this.ExpressionType != null)
                    {
                        options.ExpressionType = ExpressionType;
                    }

                    // Client function the wizard calls with its result. An undefined value leaves
                    // the box unchanged; any other value is set as the box's new value.
                    options.ClientCallback = @"
function (value)
{    
    if (value != undefined)
    {
        var ExpressionTextbox =  $find(""" + this.ClientID + @""");        
        ExpressionTextbox.set_value(value);        
    }
}";
                    // The page-supplied OnClientBeforeExpressionWizardOpen script runs first, then
                    // the modal dialog call. When that property is null, the string simply begins
                    // with ";".
                    btn.OnClientClick = string.Format(@"{0};{1}",
                        this.OnClientBeforeExpressionWizardOpen,
                        UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(this.Page), options));
                }

                // The button goes inside the container, and the container is re-added to this
                // control after the Clear at the top.
                this.ButtonContainer.Controls.Add(btn);
                this.Controls.Add(this.ButtonContainer);
            }
            // Raise an event to let developers know that CreateChildControls has been called
            this.OnChildrenCreated();
            // Marks the children as built so EnsureChildControls does not call this method again.
            this.ChildControlsCreated = true;
        }

        /// <summary>
        /// Returns true when the text is empty, or when it parses against the runtime arguments to
        /// a return type assignable to T or to IEnumerable&lt;T&gt;. For T = string, a
        /// List&lt;string&gt; result passes through the IEnumerable&lt;string&gt; check.
        /// </summary>
        public bool ValidateExpression<T>()
        {
            bool isValid = true;
            if (this.runtimeArguments == null)
            {
                RetrieveExpressionArgumentsEventArgs eventArgs = new RetrieveExpressionArgumentsEventArgs();
                this.OnRetrieveRuntime(eventArgs);
                this.runtimeArguments = eventArgs.RuntimeArguments;
            }
            // A null Text or SqExpression.Empty counts as valid without parsing.
            if (this.ExpressionValue != null && this.ExpressionValue != SqExpression.Empty)
            {
                try
                {
                    var expr = ExpressionValue.Parse(this.runtimeArguments);
                    if (!typeof(T).IsAssignableFrom(expr.ReturnType) && !typeof(IEnumerable<T>).IsAssignableFrom(expr.ReturnType))
                    {
                        isValid = false;
                    }
                }
                catch
                {
                    // Any exception while parsing or checking the type marks the expression
                    // invalid instead of propagating.
                    isValid = false;
                }
            }
            return isValid;
        }

    }

    /// <summary>
    /// Carries a business-rule expression as serialized bytes and rebuilds it only when Expression
    /// is read.
    /// </summary>
    public class BusinessRuleExpressionChangedEventArgs : EventArgs
    {
        private byte[] serializedBusinessRuleExpression;

        public BusinessRuleExpressionChangedEventArgs(byte[] serializedBusinessRuleExpression)
        {
            this.serializedBusinessRuleExpression = serializedBusinessRuleExpression;
        }

        public SelleZo.Sequence.Expressions.BusinessRuleExpression Expression
        {
            get
            {
                // Null or zero-length data gives null without calling the formatter; otherwise
                // every read deserializes the bytes again.
                if ((this.serializedBusinessRuleExpression != null) &&
                    (this.serializedBusinessRuleExpression.Length > 0))
                {
                    return this.DeserializeObject<SelleZo.Sequence.Expressions.BusinessRuleExpression>(this.serializedBusinessRuleExpression);
                }

                return null;
            }
        }

        /// <summary>
        /// T must be a WorkflowElement; the cast throws InvalidCastException if the stream's root
        /// object is of a different type.
        /// </summary>
        protected T DeserializeObject<T>(byte[] data)
            where T : WorkflowElement
        {
            T instance = default(T);

            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(data))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The binder is set before Deserialize, so BindToType checks each type named in
                // the stream. A refused type ends deserialization with a SerializationException.
                binaryFormatter.Binder = new RestrictedSerializationBinder();
                instance = (T)binaryFormatter.Deserialize(stream);
            }

            return instance;
        }

        private sealed class RestrictedSerializationBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Namespaces that framework types may come from. They are matched exactly, so a
            /// sub-namespace that is not listed is refused.
            /// </summary>
            private static readonly string[] AllowedFrameworkNamespaces =
            {
                "System", "System.Collections", "System.Collections.Generic", "System.Collections.ObjectModel", "System.Globalization"
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Resolves the type without throwing; a name that cannot be resolved gives null
                // and is refused just like a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new System.Runtime.Serialization.SerializationException("Type is not allowed: " + typeName);
                }

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays, pointers and by-ref types are judged by their element type, so string[]
                // passes because string does.
                if (type.HasElementType)
                {
                    return IsAllowed(type.GetElementType());
                }

                // Delegate types and the holder used to serialize delegates are refused wherever
                // they appear.
                if (typeof(Delegate).IsAssignableFrom(type) || type.FullName == "System.DelegateSerializationHolder")
                {
                    return false;
                }

                // Every type argument of a closed generic must pass too. List<int> is allowed, but
                // a list whose argument is a delegate type fails.
                if (type.IsGenericType && !type.IsGenericTypeDefinition && !type.GetGenericArguments().All(IsAllowed))
                {
                    return false;
                }

                string assemblyName = type.Assembly.GetName().Name;
                // Any assembly whose name starts with "SelleZo." is allowed as a whole. Framework
                // types need both a core assembly and a namespace on the list.
                if (assemblyName.StartsWith("SelleZo.", StringComparison.Ordinal))
                {
                    return true;
                }

                // Framework types need one of the three core assemblies and a listed namespace.
                // System.Int32 from mscorlib passes; System.IO.FileInfo fails on its namespace.
                return (assemblyName == "mscorlib" || assemblyName == "System" || assemblyName == "System.Core")
                    && AllowedFrameworkNamespaces.Contains(type.Namespace);
            }
        }
    }
}
