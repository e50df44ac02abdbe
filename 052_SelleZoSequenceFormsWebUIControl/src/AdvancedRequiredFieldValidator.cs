/*
 * Adds an optional client-side JavaScript function to a required-field validator that can choose
 * which element receives focus when validation fails. The function name is kept in view state.
 * While attributes render, it is emitted as a "setfocusfunction" expando on the validator's client
 * object. At pre-render a ValidatorSetFocus script is registered that reads that expando, calls
 * the named function and focuses the element it supplies. Both registrations go through
 * ScriptManager when the page has one, and through the page's ClientScript otherwise.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    [ToolboxData("<{0}:AdvancedRequiredFieldValidator runat=\"server\" ErrorMessage=\"AdvancedRequiredFieldValidator\"></{0}:AdvancedRequiredFieldValidator>")]
    public class AdvancedRequiredFieldValidator : RequiredFieldValidator
    {
        
        /// <summary>
        /// Stored in view state with an empty-string fallback; an empty value means no expando is
        /// written, so the script then keeps its default choice of element.
        /// </summary>
        [DefaultValue("")]
        [Themeable(false)]
        public string ClientSetFocusFunction
        {
            get
            {
                return this.ViewState.Get<string>("ClientSetFocusFunction", String.Empty);
            }
            set
            {
                this.ViewState.Set<string>("ClientSetFocusFunction", value);
            }
        }
        
        /// <summary>
        /// The expando is written only for uplevel rendering, where client-side validation runs,
        /// and only when a function name is set. The final true argument encodes the value as a
        /// JavaScript string.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);

            if (this.RenderUplevel)
            {
                var page = this.Page;

                // GetCurrent returns null when the page has no ScriptManager, which selects the
                // ClientScript path below.
                var scriptManager = System.Web.UI.ScriptManager.GetCurrent(page);

                if (ClientSetFocusFunction.Length > 0)
                {

                    if (scriptManager != null)
                    {
                        System.Web.UI.ScriptManager.RegisterExpandoAttribute(this, this.ClientID, "setfocusfunction", ClientSetFocusFunction, true);
                    }
                    else
                    {
                        page.ClientScript.RegisterExpandoAttribute(this.ClientID, "setfocusfunction", ClientSetFocusFunction, true);
                    }
                }
            }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // The script first takes the element that raised the event if its id equals
            // val.controlhookup, else the element named by val.controltovalidate. When
            // setfocusfunction is set, it calls that function with args {ControlToValidate,
            // ControlToBeFocused: null} and uses any non-null ControlToBeFocused instead. It
            // focuses only enabled, visible, non-hidden-input elements. For a span or table it
            // focuses the last input inside it, and it records the result in
            // Page_InvalidControlToBeFocused.
            string functionString =
@"function ValidatorSetFocus(val, event) {
    var ctrl;
    if (typeof (val.controlhookup) == ""string"") {
        var eventCtrl;
            if ((typeof(event) != ""undefined"") && (event != null)) {
            if ((typeof(event.srcElement) != ""undefined"") && (event.srcElement != null)) {
            eventCtrl = event.srcElement;
        }
            else {
                eventCtrl = event.target;
        }
    }
        if ((typeof (eventCtrl) != ""undefined"") && (eventCtrl != null) &&
            (typeof (eventCtrl.id) == ""string"") &&
            (eventCtrl.id == val.controlhookup)) {
            ctrl = eventCtrl;
        }
    }
    if ((typeof (ctrl) == ""undefined"") || (ctrl == null)) {
        ctrl = document.getElementById(val.controltovalidate);
    }
    /* #######################################################################
    This code is necesary to validate Rad controls                          */
    if (typeof val.setfocusfunction === ""string"" && typeof(val.controltovalidate) == ""string""){
        var args = { ControlToValidate: val.controltovalidate, ControlToBeFocused:null };
        eval(val.setfocusfunction + ""(val, args); "");
        
        if (args.ControlToBeFocused !== null)
        {
            ctrl = args.ControlToBeFocused;
        }
    }
    /* End necessary code
    ####################################################################### */
    if ((typeof (ctrl) != ""undefined"") && (ctrl != null) &&
        (ctrl.tagName.toLowerCase() != ""table"" || (typeof (event) == ""undefined"") || (event == null)) &&
        ((ctrl.tagName.toLowerCase() != ""input"") || (ctrl.type.toLowerCase() != ""hidden"")) &&
        (typeof (ctrl.disabled) == ""undefined"" || ctrl.disabled == null || ctrl.disabled == false) &&
        (typeof (ctrl.visible) == ""undefined"" || ctrl.visible == null || ctrl.visible != false) &&
        (IsInVisibleContainer(ctrl))) {
    if ((ctrl.tagName.toLowerCase() == ""table"" && (typeof(__nonMSDOMBrowser) == ""undefined"" || __nonMSDOMBrowser)) ||
        (ctrl.tagName.toLowerCase() == ""span""))
    {
        var inputElements = ctrl.getElementsByTagName(""input"");
        var lastInputElement = inputElements[inputElements.length - 1];
        if (lastInputElement != null)
        {
            ctrl = lastInputElement;
        }
    }
    if (typeof(ctrl.focus) != ""undefined"" && ctrl.focus != null)
    {
        ctrl.focus();
        Page_InvalidControlToBeFocused = ctrl;
    }
}
}";

           
            
            // Type and key are the same for every instance, so several validators on one page
            // register the script only once.
            if (ScriptManager.GetCurrent(this.Page) != null)
            {
                ScriptManager.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "ValidatorSetFocusForRadControls", functionString, true);
            }
            else 
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "ValidatorSetFocusForRadControls", functionString, true);
            }
        }


    }
}
