/*
 * Renders a read-only text box whose button opens an expression wizard in an 800×600 modal dialog
 * and turns the dialog's result into a server-side event. During CreateChildControls the control
 * asks RetrieveRuntime subscribers for runtime arguments, picks a workflow and an activity out of
 * them to build the wizard URL, and wires the button's client click. The dialog callback posts
 * JSON back through the page's postback reference. RaisePostBackEvent then deserializes that JSON,
 * optionally validates the page, and raises BusinessRuleExpressionChanged with the Base64-decoded
 * expression.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Design.Expressions;
using SelleZo.Sequence.Forms.Web.UI.Controls;

namespace SelleZo.Sequence.Design.Web.UI.Expressions
{
    public class BusinessRuleExpressionPickerTextBox : SelleZo.Sequence.Forms.Web.UI.Controls.TextBox, IPostBackEventHandler
    {
        /// <summary>
        /// Filled from the RetrieveRuntime event's arguments; handlers are asked again only while
        /// this is still null.
        /// </summary>
        private object[] runtimeArguments;

        [Description("Whether to register the selected skin automatically")]
        [DefaultValue(false)]
        [NotifyParentProperty(true)]
        public override bool EnableEmbeddedSkins
        {
            // Defaults to false: when view state holds no value yet, false is written through the
            // base property before it is read.
            get
            {
                if (ViewState["EnableEmbeddedSkins"] == null)
                {
                    base.EnableEmbeddedSkins = false;
                }

                return base.EnableEmbeddedSkins;
            }
            set
            {
                base.EnableEmbeddedSkins = value;
            }
        }

        public override string Skin
        {
            get
            {
                // The default skin is applied whenever the view-state entry is empty, so a control
                // whose Skin is never set gets ExpressionPickerTextBox.
                if (ViewState["Skin"] == null)
                {
                    Skin = "ExpressionPickerTextBox";
                }
                return base.Skin;
            }
            set
            {
                base.Skin = value;
            }
        }

        /// <summary>
        /// Key for this event's handler list in Events; the separate static key for
        /// BusinessRuleExpressionChanged keeps the two events' handlers apart.
        /// </summary>
        private static readonly object RetrieveRuntimeEvent = new object();

        public event EventHandler<RetrieveExpressionArgumentsEventArgs> RetrieveRuntime
        {
            add
            {
                this.Events.AddHandler(RetrieveRuntimeEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(RetrieveRuntimeEvent, value);
            }
        }

        /// <summary>
        /// Returns true and discards assignments, so CreateChildControls here builds the wizard
        /// button.
        /// </summary>
        public override bool ShowButton
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Reports true and has no setter override.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Client script placed before the dialog-opening call in the button's onclick, joined with
        /// a semicolon; when it is unset the onclick starts with a bare semicolon.
        /// </summary>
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

        /// <summary>
        /// Kept in view state and handed to the dialog options as their Object, so it has to be
        /// something view state can serialize.
        /// </summary>
        public object Object
        {
            get
            {
                return ViewState["Object"];
            }
            set
            {
                ViewState["Object"] = value;
            }
        }

        /// <summary>
        /// Not kept in view state, so it must be set on each request before child controls are
        /// created; it is the base of the wizard URL.
        /// </summary>
        public string ExpressionWizardUrl { get; set; }

        private static readonly object BusinessRuleExpressionChangedEvent = new object();

        public event EventHandler<BusinessRuleExpressionChangedEventArgs> BusinessRuleExpressionChanged
        {
            add
            {
                this.Events.AddHandler(BusinessRuleExpressionChangedEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(BusinessRuleExpressionChangedEvent, value);
            }
        }

        /// <summary>
        /// Runs the subscribed RetrieveRuntime handlers with the caller's args; handlers report
        /// back by filling RuntimeArguments on that object.
        /// </summary>
        protected void OnRetrieveRuntime(RetrieveExpressionArgumentsEventArgs args)
        {
            EventHandler<RetrieveExpressionArgumentsEventArgs> handler = (EventHandler<RetrieveExpressionArgumentsEventArgs>)Events[RetrieveRuntimeEvent];
            if (handler != null)
            {
                handler(this, args);
            }           
        }

        /// <summary>
        /// The posted Expression is Base64 text; it is decoded to bytes here, before handlers see
        /// it, and nothing is decoded when there are no subscribers.
        /// </summary>
        protected virtual void OnBusinessRuleExpressionChanged(BusinessRuleExpressionPickerTextBoxPostBackArguments args)
        {
            EventHandler<BusinessRuleExpressionChangedEventArgs> handler = (EventHandler<BusinessRuleExpressionChangedEventArgs>)Events[BusinessRuleExpressionChangedEvent];
            if (handler != null)
            {
                handler(this, new BusinessRuleExpressionChangedEventArgs(Convert.FromBase64String(args.Expression)));
            }           
        }

        protected override void CreateChildControls()
        {
            // Clearing first keeps a repeated call from adding the button container twice.
            Controls.Clear();

            if (ShowButton)
            {
                if (!string.IsNullOrEmpty(ButtonCssClass))
                {
                    ButtonContainer.Attributes["class"] = "riButton " + HttpUtility.HtmlEncode(ButtonCssClass);
                }
                else
                {
                    ButtonContainer.Attributes["class"] = "riButton";
                }
                // The container's href and onclick stop the link from navigating; the inner button
                // carries the actual click script.
                ButtonContainer.Attributes["href"] = "#";
                ButtonContainer.Attributes["onclick"] = "return false;";
                ButtonContainer.Attributes["id"] = ClientID + "_GoButton";
                
                var showExpressionWizardButton = new System.Web.UI.WebControls.Button
                {
                    ID = "ShowExpressionWizardButton",
                    SkinID = "3DotsButtonInsideTextBox",
                    CausesValidation = false,
                    UseSubmitBehavior = false
                };

                ShowModalDialogOptions options = null;

                var retrieveArguments = new RetrieveExpressionArgumentsEventArgs();
                // Handlers are asked only while nothing is cached, so later calls on the same
                // instance reuse the first non-null result.
                if (runtimeArguments == null)
                {
                    OnRetrieveRuntime(retrieveArguments);
                    this.runtimeArguments = retrieveArguments.RuntimeArguments;
                }

                if (runtimeArguments != null && runtimeArguments.Length > 0)
                {
                    Workflow workflow = null;
                    Activity activity = null;
                    SelleZo.Sequence.Forms.Form form = null;
                    // Null entries and unrecognised types are skipped; if several items share a
                    // type, the last one wins.
                    foreach (var item in runtimeArguments)
                    {
                        if (item != null)
                        {
                            if (item is Workflow)
                            {
                                workflow = (Workflow)item;
                                continue;
                            }

                            if (item is Activity)
                            {
                                activity = (Activity)item;
                                continue;
                            }

                            if (item is SelleZo.Sequence.Forms.Form)
                            {
                                form = (SelleZo.Sequence.Forms.Form)item;
                                continue;
                            }
                        }
                    }

                    // A workflow is derived only when none was passed, and the activity is checked
                    // before the form; for example, [activity, form] yields activity.Workflow.
                    if (activity != null && workflow == null)
                    {
                        workflow = activity.Workflow;
                    }

                    if (form != null && workflow == null)
                    {
                        workflow = form.Workflow;
                    }

                    options = new ShowModalDialogOptions(this);
                    options.Object = Object;
                    options.Width = Unit.Pixel(800);
                    options.Height = Unit.Pixel(600);
                    // A missing workflow or activity leaves its query value empty, e.g.
                    // Wizard.aspx?workflowId=&activityId=7.
                    options.Url = string.Format("{0}?workflowId={1}&activityId={2}", ExpressionWizardUrl, workflow?.Id, activity?.Id);
                    // Strings in the dialog result are escaped so the JSON can be substituted for
                    // the literal "arguments" placeholder inside the quoted postback call; single
                    // quotes become &#39; and are restored in RaisePostBackEvent.
                    options.ClientCallback = @"function (args)
{
    if (args != undefined) 
    {        
        var postbackFunction = """ + Page.ClientScript.GetPostBackEventReference(this, "arguments") + @""";
        var arguments = JSON.stringify(args, function (key, value){ if (typeof value === 'string') { value = value.replace(/\\/g, ""\\\\"").replace(/\""/g, ""\\\"""").replace(/\'/g, ""&#39;"") } return value; });
                
        postbackFunction = postbackFunction.replace(""arguments"", arguments);        

        eval(postbackFunction);
    }
}";
                    // Set only when runtime arguments were found; otherwise options stays null and
                    // the button renders without the dialog script.
                    showExpressionWizardButton.OnClientClick = string.Format("{0};{1}", OnClientBeforeExpressionWizardOpen, UIExtensions.GetShowModalDialogReference(ScriptManager.GetCurrent(Page), options));

                }

                ButtonContainer.Controls.Add(showExpressionWizardButton);
                Controls.Add(this.ButtonContainer);
            }

            // Marking the children as created stops the framework from calling CreateChildControls
            // again for this request.
            this.OnChildrenCreated();
            this.ChildControlsCreated = true;
        }

        /// <summary>
        /// Receives the JSON that the dialog's client callback substituted into the postback call.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            BusinessRuleExpressionPickerTextBoxPostBackArguments args = null;
            try
            {
                if (!String.IsNullOrEmpty(eventArgument))
                {
                    // Reverses the &#39; substitution made by the client callback before parsing.
                    eventArgument = eventArgument.Replace("&#39;", "'");
                }
                // Malformed or null input makes the serializer throw; those exceptions are
                // swallowed, args stays null and no event is raised.
                args = new System.Web.Script.Serialization.JavaScriptSerializer().
                                    Deserialize<BusinessRuleExpressionPickerTextBoxPostBackArguments>(eventArgument);
            }
            catch (InvalidOperationException)
            {

            }
            catch (ArgumentException)
            {

            }

            // Only the BusinessRuleExpressionChanged event name is acted on; validation runs first
            // when CausesValidation is set, so handlers can check Page.IsValid.
            if (args != null && args.EventName == "BusinessRuleExpressionChanged")
            {
                if (this.CausesValidation)
                {
                    this.Page.Validate(this.ValidationGroup);
                }
                OnBusinessRuleExpressionChanged(args);
            }
        }
    }
}
