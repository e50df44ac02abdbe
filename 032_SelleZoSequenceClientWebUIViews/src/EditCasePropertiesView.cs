/*
 * Builds a dialog view for editing case properties and sends the edited values back to the window
 * that opened it. Once a view model has been assigned through DataContext, CreateChildControls
 * either loads a custom form or generates one label and input control per supported property type.
 * It records a binding for each field, keeping boolean fields in a separate binding group.
 * OnPreRender data-binds once and adds stylesheets. On submit, the bound values are collected and,
 * for multiple selections, filtered. Dates are converted to UTC, the values are serialized to
 * JSON, and a small page is written that posts them to the opener and closes the window.
 */
namespace SelleZo.Sequence.Client.Web.UI.Views
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.Hosting;
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Client.ViewModels;
    using Client.Views;
    using Client.Web.Utils;
    using Sequence.Forms.Web;
    using Sequence.Globalization;
    using Sequence.Runtime;
    using Sequence.Web.Utility;
    using FormControls = Sequence.Forms.Web.UI.Controls;
    using PathUtil = Client.Web.Utils.PathUtil;

    [WebDialogWindowOptionsAttribute(typeof(EditCasePropertiesView))]
    public class EditCasePropertiesView : Panel, INamingContainer, IDataItemContainer, IEditCasePropertiesUIView, IUIView, IWebDialogWindowOptionsProvider, IWebDialogWindow
    {
        /// <summary>
        /// Holds bindings for every non-boolean field, and for all fields of a custom form.
        /// </summary>
        private Sequence.Web.UI.BindingGroupControl bindingGroupControl;
        /// <summary>
        /// Holds bindings for boolean fields on the generated form only, so a multiple-selection
        /// submit can drop unchecked boxes separately.
        /// </summary>
        private Sequence.Web.UI.BindingGroupControl bindingGroupCheckBoxControl;
        private Button submitButton;
        private Button cancelButton;
        private Sequence.Web.UI.DataManagerControl dataManagerControl;
        /// <summary>
        /// Stays null when the form is generated automatically; the submit handler relies on this
        /// to skip data-manager processing.
        /// </summary>
        private TemplateControl customFormControl;
        private EditCasePropertiesViewModel model;
        private CasePropertyDictionary properties;

        /// <summary>
        /// Must hold an EditCasePropertiesViewModel before child controls are created; any other
        /// type throws InvalidCastException on assignment.
        /// </summary>
        public object DataContext
        {
            get => model;
            set => model = (EditCasePropertiesViewModel)value;
        }

        /// <summary>
        /// Created lazily from the model's properties on first use, so it needs the model to be set
        /// by then.
        /// </summary>
        private CasePropertyDictionary Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new CasePropertyDictionary(model.Properties);
                }

                return properties;
            }
        }

        /// <summary>
        /// Returns null when the app setting is absent, and OnInit then stores nothing.
        /// </summary>
        private string Skin => WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.v8.UI.FormControl.Theme.Controls.Skin"];

        /// <summary>
        /// Rebuilt on each read, and empty in design mode; the theme stylesheet is added only when
        /// a theme app setting exists.
        /// </summary>
        private IList<string> StyleSheets
        {
            get
            {
                var sheets = new List<string>();

                if (!DesignMode)
                {
                    var provider = HostingEnvironment.VirtualPathProvider;
                    var formsTheme = WebConfigurationManager.AppSettings["SelleZo.Sequence.Forms.Web.UI.FormControl.Theme"];

                    // Form controls themes
                    if (!string.IsNullOrEmpty(formsTheme))
                    {
                        sheets.Add(provider.CombineVirtualPaths(PathUtil.SharedResourcesPath, "Components/Forms/Themes/" + formsTheme + "/layout.css"));
                    }

                    // IE10+ controls id shadowing
                    sheets.Add(provider.CombineVirtualPaths(PathUtil.SharedResourcesPath, "Styles/IE10RadControlFix.css"));
                }

                return sheets;
            }
        }

        /// <summary>
        /// Kept in ViewState so that DataBind runs only on the first render; on postbacks the
        /// restored flag skips it and the posted values are kept.
        /// </summary>
        private bool IsInitialized
        {
            get => ViewState.Get<bool>("IsInitialized");
            set => ViewState.Set<bool>("IsInitialized", value);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (DesignMode || Page == null) { return; }

            // Store the skin info in the page since the search page will load
            // this control in order to submit changes for multiple cases.
            string skin = Skin;
            if (!string.IsNullOrEmpty(skin))
            {
                // Keyed by the master page's app-relative path plus "|Skin", so another page
                // hosting this control can find the same skin.
                Page.Items[Page.Master.AppRelativeVirtualPath + "|Skin"] = skin;
            }
        }

        protected override void CreateChildControls()
        {
            // For a multiple selection, a notice is placed at the top, ahead of the fields and
            // buttons.
            if (model.IsMultipleSelection)
            {
                var nodePanel = new Panel();
                nodePanel.Style["margin-bottom"] = "10px";
                var nodeText = new Label();
                nodeText.Text = model.MultipleSelectionNotificationText;
                nodePanel.Controls.Add(nodeText);
                Controls.Add(nodePanel);
            }

            bindingGroupControl = new Sequence.Web.UI.BindingGroupControl();
            bindingGroupCheckBoxControl = new Sequence.Web.UI.BindingGroupControl();

            var panel = new Panel();

            panel.CssClass = "weViewPanel";

            // Property controls are added to this view before the button panel, so the fields
            // render above the buttons.
            CreatePropertyFormControls();

            this.Controls.Add(panel);

            submitButton = new Button();
            submitButton.ID = "SubmitButton";
            submitButton.Text = model.SubmitButtonText;
            submitButton.ToolTip = model.SubmitButtonTooltip;
            submitButton.Click += OnSubmitButtonClick;
            submitButton.CssClass = "weViewButton primary";

            panel.Controls.Add(submitButton);

            cancelButton = new Button();
            cancelButton.Text = model.CancelButtonText;
            cancelButton.ToolTip = model.CancelButtonTooltip;
            cancelButton.ID = "CancelButton";
            // Closes the dialog in the browser and returns false, so no postback occurs.
            cancelButton.OnClientClick = "window.close(); return false;";
            cancelButton.CssClass = "weViewButton cancel";

            panel.Controls.Add(cancelButton);
        }

        /// <summary>
        /// Uses the custom form when the model names one; otherwise it generates a control for each
        /// property.
        /// </summary>
        protected virtual void CreatePropertyFormControls()
        {
            if (model.CustomFormView != null)
            {
                CreateCustomFormControls();
            }
            else
            {
                CreateAutoGeneratedFormControls();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            var webPage = Page as IWorkflowExplorerPage;

            if (webPage != null)
            {
                foreach (var sheet in StyleSheets)
                {
                    webPage.StyleSheets.Add(sheet);
                }
            }

            // The first render binds data and sets the flag that prevents later rebinding.
            if (!IsInitialized)
            {
                DataBind();
                IsInitialized = true;
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The CSS class is chosen at render time from the current culture's text direction.
            if (GlobalizationInfo.Current.IsRightToLeft)
            {
                CssClass = "weView weViewRtl";
            }
            else
            {
                CssClass = "weView";
            }

            base.Render(writer);
        }

        private void CreateAutoGeneratedFormControls()
        {
            // Properties whose type has no matching control are skipped, and both binding groups
            // are added after all fields.
            foreach (PropertyDescriptor property in Properties.GetProperties())
            {
                CreateAutoGeneratedPropertyControl(property);
            }

            Controls.Add(bindingGroupControl);
            Controls.Add(bindingGroupCheckBoxControl);
        }

        private void CreateAutoGeneratedPropertyControl(PropertyDescriptor property)
        {
            // Nullable types are unwrapped first, so int? gets the same numeric box as int.
            Type propertyType = GetNonNullableType(property.PropertyType);

            Control control = CreateControlForType(propertyType);

            // An unsupported type gets no label, control or binding, so it is never shown or
            // submitted.
            if (control == null) { return; }

            var id = property.Name;
            var label = new Label();
            label.Text = HttpUtility.HtmlEncode(property.DisplayName);
            // The property name serves as the control ID and, in CreateBinding, as the binding's
            // ControlID and DataField, which ties label, control and value together.
            label.AssociatedControlID = id;
            label.CssClass = "wePrimaryLabel";
            Controls.Add(label);
            control.ID = id;
            Controls.Add(control);

            // Boolean fields go to the checkbox group so that the submit handler can treat
            // unchecked boxes specially.
            if (propertyType == typeof(bool))
            {
                bindingGroupCheckBoxControl.Bindings.Add(CreateBinding(property));
            }
            else
            {
                bindingGroupControl.Bindings.Add(CreateBinding(property));
            }
        }

        /// <summary>
        /// Returns null for any type not listed below, and the caller then skips that property.
        /// </summary>
        private Control CreateControlForType(Type type)
        {
            if (type == typeof(char) || type == typeof(string) || type == typeof(Guid))
            {
                return new FormControls.TextBox();
            }
            else if (type == typeof(bool))
            {
                return new FormControls.CheckBox();
            }
            else if (type == typeof(DateTime))
            {
                return new FormControls.DateTimePicker();
            }
            else if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
            {
                // Floating-point types keep the numeric box's default decimal digits.
                return new FormControls.NumericTextBox()
                {
                    DataType = type,
                };
            }
            else if (type == typeof(short) || type == typeof(ushort) ||
                type == typeof(int) || type == typeof(uint) ||
                type == typeof(long) || type == typeof(sbyte) ||
                type == typeof(byte))
            {
                // Integer types get zero decimal digits and are clamped to their type's range; for
                // example, byte allows 0 to 255 and sbyte allows -128 to 127.
                var control = new FormControls.NumericTextBox()
                {
                    DataType = type,
                    NumberFormat =
                    {
                        DecimalDigits = 0,
                    },
                };

                if (type == typeof(short))
                {
                    control.MinValue = short.MinValue;
                    control.MaxValue = short.MaxValue;
                }
                else if (type == typeof(ushort))
                {
                    control.MinValue = 0;
                    control.MaxValue = ushort.MaxValue;
                }
                else if (type == typeof(int))
                {
                    control.MinValue = int.MinValue;
                    control.MaxValue = int.MaxValue;
                }
                else if (type == typeof(uint))
                {
                    control.MinValue = 0;
                    control.MaxValue = uint.MaxValue;
                }
                else if (type == typeof(long))
                {
                    control.MinValue = long.MinValue;
                    control.MaxValue = long.MaxValue;
                }
                else if (type == typeof(sbyte))
                {
                    control.MinValue = sbyte.MinValue;
                    control.MaxValue = sbyte.MaxValue;
                }
                else if (type == typeof(byte))
                {
                    control.MinValue = byte.MinValue;
                    control.MaxValue = byte.MaxValue;
                }

                return control;
            }
            else if (type == typeof(TimeSpan))
            {
                return new FormControls.TimePicker();
            }

            return null;
        }

        private void CreateCustomFormControls()
        {
            var virtualPathProvider = AspFormsRuntime.VirtualPathProvider;

            // Without a forms virtual path provider, nothing is created, and the view shows only
            // its buttons.
            if (virtualPathProvider == null) { return; }

            dataManagerControl = new Sequence.Web.UI.DataManagerControl();
            // The handler is attached before the control enters the tree, so it is ready when the
            // data manager asks for a context manager.
            dataManagerControl.DataContextManagerCreating += OnDataContextManagerCreating;

            Controls.Add(dataManagerControl);

            var formFile = virtualPathProvider.GetFileVirtualPath(model.CustomFormView);

            // The form is loaded from the virtual path resolved for the model's form name and
            // given the fixed ID "cf".
            customFormControl = (TemplateControl)Page.LoadControl(formFile);
            customFormControl.ID = "cf";

            Controls.Add(customFormControl);

            // Bindings are created only for properties whose name matches a control ID in the
            // loaded form; here booleans go into the main group as well.
            CreateCustomFormControlBindings(customFormControl);

            // The binding group sits inside the custom form, the same container where the matching
            // control IDs were found.
            customFormControl.Controls.Add(bindingGroupControl);
        }

        private void CreateCustomFormControlBindings(Control container)
        {
            foreach (PropertyDescriptor property in Properties.GetProperties())
            {
                if (container.FindControl(property.Name) != null)
                {
                    bindingGroupControl.Bindings.Add(CreateBinding(property));
                }
            }
        }

        private void OnDataContextManagerCreating(object sender, Sequence.Web.UI.DataManagerControlEventArgs e)
        {
            // Supplies a data context manager built on the workflow runtime engine whenever the
            // data manager requests one.
            e.DataContextManager = new Sequence.Data.DataContextManager(null, WorkflowRuntime.Engine);
        }

        private void OnSubmitButtonClick(object sender, EventArgs e)
        {
            // When validation fails, nothing is written, so the dialog stays open and shows its
            // validators.
            if (!Page.IsValid) { return; }

            // Only a custom form has a data manager; its changes are processed and committed
            // before the bound values are collected.
            if (customFormControl != null && dataManagerControl != null)
            {
                dataManagerControl.ProcessChanges(customFormControl, false, true);
                dataManagerControl.Update();
            }

            // NOTE: Even if it is a single selection, editing in a multi selection, we want to be
            // able to also grab the values to be able to chek the unchecked in the database
            OrderedDictionary data = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
            bindingGroupControl.ExtractValues(data);

            // NOTE: If it is a multi selection with checkbox binding, we need to remove all the unchecked
            // so that they are not sent to do the metadata update with the checkbox unchecked
            if (model.IsMultipleSelection)
            {
                // Save checkbox bindings
                OrderedDictionary checkboxBindingData = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
                bindingGroupCheckBoxControl.ExtractValues(checkboxBindingData);

                // Remove unchecked ones
                foreach (var key in checkboxBindingData.Keys.Cast<string>().ToList())
                {
                    bool value;

                    // Only values that parse as false are removed; for example, {A: True, B:
                    // False} keeps A and drops B, while null or unparsable values stay until the
                    // null sweep below.
                    if (checkboxBindingData[key] != null && bool.TryParse(checkboxBindingData[key].ToString(), out value) && value == false)
                    {
                        checkboxBindingData.Remove(key);
                    }
                }

                // Add the rest of the bindings, leaving the unchecked out
                foreach (DictionaryEntry item in checkboxBindingData)
                {
                    data.Add(item.Key, item.Value);
                }

                // Make sure no nulls are sent to the query
                foreach (var key in data.Keys.Cast<string>().ToList())
                {
                    // Null values are removed only for multiple selections; a single selection
                    // keeps them, so cleared fields are still sent.
                    if (data[key] == null)
                    {
                        data.Remove(key);
                    }
                }
            }
            // otherwise send all checkbox values as they are
            else
            {
                // For a single selection, every checkbox value is sent, including false.
                bindingGroupCheckBoxControl.ExtractValues(data);
            }

            // The keys are copied first because assigning values while enumerating the dictionary
            // itself is not allowed.
            foreach (var key in data.Keys.Cast<object>().ToArray())
            {
                var value = data[key];

                // Each DateTime is treated as a time in the model's time zone, converted via
                // ConvertFrom and then made UTC; without a time zone, it is sent unchanged.
                if (value is DateTime && model.TimeZoneInfo != null)
                {
                    var localDateTime = (DateTime)value;
                    data[key] = model.TimeZoneInfo.ConvertFrom(localDateTime).ToUniversalTime();
                }
            }

            var serializer = new JavaScriptSerializer();
            // The result is a JSON object keyed by property name, and it is embedded below as a
            // script literal.
            var json = serializer.Serialize(data);

            // The correlation id from the dialog's query string is echoed back, encoded as a
            // JavaScript string, so the opener can match the reply to its request.
            var clientCorrelationId = Page.Request.QueryString["clientCorrelationId"];
            var response = Page.Response;

            response.Write("<!DOCTYPE html>\n");
            response.Write("<html><head>");
            response.Write("<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge;\">");
            response.Write("<script type=\"text/javascript\">\n<!--//\n");

            response.Write("if (window.opener) {\n");
            // The target origin is the dialog's own protocol and host, so only an opener with the
            // same origin receives the message.
            response.Write("window.opener.postMessage(JSON.stringify({data: " + json + ", messageId: " + JsUtil.EncloseJsValueString(clientCorrelationId) + "}), window.location.protocol + \"//\" + window.location.host);\n");
            response.Write("}\n");

            response.Write("window.close();\n");

            response.Write("\n//-->\n</script></head><body></body></html>");
            // Ending the response stops the normal page output, so the browser receives only this
            // script page.
            response.End();
        }

        /// <summary>
        /// ControlID and DataField are both the property name; for reference and nullable types
        /// such as string or int?, an empty input becomes null, while a plain int does not.
        /// </summary>
        private static Sequence.Web.UI.ControlBinding CreateBinding(PropertyDescriptor property)
        {
            var id = property.Name;
            var propertyType = property.PropertyType;

            return new Sequence.Web.UI.ControlBinding
            {
                ControlID = id,
                DataField = id,
                DataType = GetBindingDataType(propertyType),
                ConvertEmptyStringToNull = propertyType.IsClass || IsNullableType(propertyType)
            };
        }

        private static Sequence.Web.UI.BindingDataType GetBindingDataType(Type type)
        {
            // Nullable types are unwrapped first, and any unlisted type maps to Object.
            type = GetNonNullableType(type);

            if (type == typeof(bool)) { return Sequence.Web.UI.BindingDataType.Boolean; }
            if (type == typeof(char)) { return Sequence.Web.UI.BindingDataType.Char; }
            if (type == typeof(string)) { return Sequence.Web.UI.BindingDataType.String; }
            if (type == typeof(DateTime)) { return Sequence.Web.UI.BindingDataType.DateTime; }

            if (type == typeof(decimal)) { return Sequence.Web.UI.BindingDataType.Decimal; }
            if (type == typeof(double)) { return Sequence.Web.UI.BindingDataType.Double; }

            if (type == typeof(short)) { return Sequence.Web.UI.BindingDataType.Int16; }
            if (type == typeof(int)) { return Sequence.Web.UI.BindingDataType.Int32; }
            if (type == typeof(long)) { return Sequence.Web.UI.BindingDataType.Int64; }
            if (type == typeof(ushort)) { return Sequence.Web.UI.BindingDataType.UInt16; }
            if (type == typeof(uint)) { return Sequence.Web.UI.BindingDataType.UInt32; }
            if (type == typeof(ulong)) { return Sequence.Web.UI.BindingDataType.UInt64; }
            if (type == typeof(sbyte)) { return Sequence.Web.UI.BindingDataType.SByte; }
            if (type == typeof(byte)) { return Sequence.Web.UI.BindingDataType.Byte; }
            if (type == typeof(float)) { return Sequence.Web.UI.BindingDataType.Single; }
            if (type == typeof(Guid)) { return Sequence.Web.UI.BindingDataType.Guid; }

            if (type == typeof(TimeSpan)) { return Sequence.Web.UI.BindingDataType.Time; }

            return Sequence.Web.UI.BindingDataType.Object;
        }

        private static Type GetNonNullableType(Type type)
        {
            // For int?, this returns int; a non-nullable type is returned unchanged.
            if (IsNullableType(type)) { return type.GetGenericArguments()[0]; }
            return type;
        }

        private static bool IsNullableType(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// Opens the runtime dialog URL at 650 by 550 pixels, centered, passing the solution id, a
        /// fixed view name and the current culture and UI culture.
        /// </summary>
        WebDialogWindowOptions IWebDialogWindowOptionsProvider.GetWindowOptions(IServiceProvider serviceProvider)
        {
            return new WebDialogWindowOptions
            {
                Url = PathUtil.RuntimeDialogUrl,
                QueryString =
                    {
                        ["solutionId"] = model.SolutionId.ToString(),
                        ["view"] = "HotOpsEditCaseMetadataView",
                        ["culture"] = GlobalizationInfo.Current.Culture.Name,
                        ["uiculture"] = GlobalizationInfo.Current.UICulture.Name
                    },
                Width = Unit.Pixel(650),
                Height = Unit.Pixel(550),
                ShowStatusBar = false,
                Center = true,
            };
        }

        string IWebDialogWindow.Title => model.WindowTitle;

        string IWebDialogWindow.HeaderText => model.WindowTitle;

        string IWebDialogWindow.HeaderImage => "CasePropertiesIcon.gif";

        string IWebDialogWindow.HeaderRtlImage => string.Empty;

        /// <summary>
        /// Exposes the property dictionary as this container's single data item, which has index 0,
        /// during DataBind.
        /// </summary>
        object IDataItemContainer.DataItem => Properties;

        int IDataItemContainer.DataItemIndex => 0;

        int IDataItemContainer.DisplayIndex => 0;
    }
}
